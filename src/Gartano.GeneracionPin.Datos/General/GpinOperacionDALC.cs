/*
 * Loads operation records from SQL Server. It calls the ObtenerPorCampoOperacion stored procedure
 * with filters taken from a GPinOperacion sample object, then maps each returned row into a new
 * GPinOperacion. Each filter property is sent as its value when set, or as DBNull.Value when it is
 * null or blank, so a caller fills in only the fields it wants to filter on. The connection string
 * comes from BDConexion.CadenaConexion and the command runs through BDConexion.EjecutarDataSet.
 * Only the first table of the result is read, and its columns are read by position.
 */
using Gartano.GeneracionPin.Datos.DataAccess;
using Gartano.GeneracionPin.Entidades.General;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace Gartano.GeneracionPin.Datos.General
{
    public class GpinOperacionDALC
    {
        /// <summary>
        /// Returns an empty list, never null, when the result has no tables or its first table has
        /// no rows. Columns are read by ordinal 0 to 4, in the order id, name, IMEI flag, state and
        /// creation date. If the procedure changes its column order, values land in the wrong
        /// properties or fail to parse.
        /// </summary>
        public List<GPinOperacion> ObtenerTodosOperacion(GPinOperacion objGPinOperacion)
        {
            List<GPinOperacion> lstOperacion = new List<GPinOperacion>();
            try
            {
                using (SqlConnection vcn = new SqlConnection(BDConexion.CadenaConexion()))
                {
                    #region Handling SqlCommand
                    using (SqlCommand selectCommand = new SqlCommand("ObtenerPorCampoOperacion", vcn))
                    {
                        selectCommand.CommandType = CommandType.StoredProcedure;
                        selectCommand.Connection = vcn;
                        DataSet DataSetReturn;
                        if (objGPinOperacion.IOperacionId.HasValue)
                            DatosUtil.AddInParametro(selectCommand, "P_IOPERACIONID", SqlDbType.BigInt, objGPinOperacion.IOperacionId.Value);
                        else
                            DatosUtil.AddInParametro(selectCommand, "P_IOPERACIONID", SqlDbType.BigInt, DBNull.Value);

                        if (!string.IsNullOrWhiteSpace(objGPinOperacion.VchNombreOperacion))
                            DatosUtil.AddInParametro(selectCommand, "P_VCHNOMBREOPERACION", SqlDbType.NVarChar, objGPinOperacion.VchNombreOperacion);
                        else
                            DatosUtil.AddInParametro(selectCommand, "P_VCHNOMBREOPERACION", SqlDbType.NVarChar, DBNull.Value);

                        // The nullable bool is sent as an int, so true becomes 1 and false becomes
                        // 0.
                        if (objGPinOperacion.IRequiereImei.HasValue)
                            DatosUtil.AddInParametro(selectCommand, "P_IREQUIERE_IMEI", SqlDbType.Int, Convert.ToInt32(objGPinOperacion.IRequiereImei.Value));
                        else
                            DatosUtil.AddInParametro(selectCommand, "P_IREQUIERE_IMEI", SqlDbType.Int, DBNull.Value);

                        if (objGPinOperacion.IEstadoOperacion.HasValue)
                            DatosUtil.AddInParametro(selectCommand, "P_IESTADOOPERACION", SqlDbType.Int, objGPinOperacion.IEstadoOperacion.Value);
                        else
                            DatosUtil.AddInParametro(selectCommand, "P_IESTADOOPERACION", SqlDbType.Int, DBNull.Value);

                        if (objGPinOperacion.DtFechaCreacion.HasValue)
                            DatosUtil.AddInParametro(selectCommand, "P_DTFECHACREACION", SqlDbType.DateTime, objGPinOperacion.DtFechaCreacion.Value);
                        else
                            DatosUtil.AddInParametro(selectCommand, "P_DTFECHACREACION", SqlDbType.DateTime, DBNull.Value);

                        // The connection is opened only after all five parameters are added, just
                        // before the command is executed.
                        vcn.Open();
                        #endregion

                        DataSetReturn = BDConexion.EjecutarDataSet(selectCommand);
                        if (DataSetReturn.Tables.Count > 0 && DataSetReturn.Tables[0].Rows.Count > 0)
                        {
                            foreach (DataRow dr in DataSetReturn.Tables[0].Rows)
                            {
                                GPinOperacion operacion = new GPinOperacion();
                                if (dr[0] != DBNull.Value)
                                    operacion.IOperacionId = long.Parse(dr[0].ToString());

                                if (dr[1] != DBNull.Value)
                                    operacion.VchNombreOperacion = dr[1].ToString();

                                // The column is parsed as an int, and any nonzero value maps to
                                // true. For example, 1 gives true, 0 gives false and 2 also gives
                                // true.
                                if (dr[2] != DBNull.Value)
                                    operacion.IRequiereImei = Convert.ToBoolean(int.Parse(dr[2].ToString()));

                                if (dr[3] != DBNull.Value)
                                    operacion.IEstadoOperacion = int.Parse(dr[3].ToString());

                                // The value goes through its string form, so DateTime.Parse reads
                                // it with the current culture's date format.
                                if (dr[4] != DBNull.Value)
                                    operacion.DtFechaCreacion = DateTime.Parse(dr[4].ToString());

                                lstOperacion.Add(operacion);
                            }
                        }
                        DataSetReturn.Dispose();
                    }
                    if (vcn.State != ConnectionState.Closed)
                        vcn.Close();
                }
            }
            catch (System.Exception)
            {
                // A bare throw rethrows the original exception with its stack trace intact, so SQL
                // and parse errors reach the caller unchanged.
                throw;
            }
            return lstOperacion;
        }

    }
}
