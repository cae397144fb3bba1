/*
 * Loads property records by calling the ObtenerPorCampoPropiedades stored procedure with filters
 * taken from a GPinPropiedades sample object. Each of the four filters is sent as its value, or as
 * DBNull.Value when it is null or blank, so an empty sample object applies no filter through these
 * parameters. Rows from the first result table are mapped by column position into new
 * GPinPropiedades objects and collected into the returned list.
 */
using Gartano.GeneracionPin.Datos.DataAccess;
using Gartano.GeneracionPin.Entidades.General;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace Gartano.GeneracionPin.Datos.General
{
    public class GpinPropiedadesDALC
    {
        /// <summary>
        /// Returns an empty list when nothing comes back. The procedure's columns must arrive in
        /// the order id, name, state and creation date, because they are read by ordinal 0 to 3.
        /// </summary>
        public List<GPinPropiedades> ObtenerTodosPropiedades(GPinPropiedades objGPinPropiedades)
        {
            List<GPinPropiedades> lstPrpiedades = new List<GPinPropiedades>();
            try
            {
                using (SqlConnection vcn = new SqlConnection(BDConexion.CadenaConexion()))
                {
                    #region Handling SqlCommand
                    using (SqlCommand selectCommand = new SqlCommand("ObtenerPorCampoPropiedades", vcn))
                    {
                        selectCommand.CommandType = CommandType.StoredProcedure;
                        selectCommand.Connection = vcn;
                        DataSet DataSetReturn;
                        if (objGPinPropiedades.IIDPROPIEDADES.HasValue)
                            DatosUtil.AddInParametro(selectCommand, "P_IIDPROPIEDADES", SqlDbType.BigInt, objGPinPropiedades.IIDPROPIEDADES.Value);
                        else
                            DatosUtil.AddInParametro(selectCommand, "P_IIDPROPIEDADES", SqlDbType.BigInt, DBNull.Value);

                        if (!string.IsNullOrWhiteSpace(objGPinPropiedades.VCHNOMBRE))
                            DatosUtil.AddInParametro(selectCommand, "P_VCHNOMBRE", SqlDbType.NVarChar, objGPinPropiedades.VCHNOMBRE);
                        else
                            DatosUtil.AddInParametro(selectCommand, "P_VCHNOMBRE", SqlDbType.NVarChar, DBNull.Value);

                        // The state filter is a string here. Whitespace-only text counts as unset
                        // and is sent as DBNull.Value.
                        if (!string.IsNullOrWhiteSpace(objGPinPropiedades.VCHESTADO))
                            DatosUtil.AddInParametro(selectCommand, "P_VCHESTADO", SqlDbType.NVarChar, objGPinPropiedades.VCHESTADO);
                        else
                            DatosUtil.AddInParametro(selectCommand, "P_VCHESTADO", SqlDbType.NVarChar, DBNull.Value);

                        if (objGPinPropiedades.DTFECHACREACION.HasValue)
                            DatosUtil.AddInParametro(selectCommand, "P_DTFECHACREACION", SqlDbType.DateTime, objGPinPropiedades.DTFECHACREACION.Value);
                        else
                            DatosUtil.AddInParametro(selectCommand, "P_DTFECHACREACION", SqlDbType.DateTime, DBNull.Value);

                        // The connection is opened after the parameters are in place and before
                        // EjecutarDataSet runs the command.
                        vcn.Open();
                        #endregion

                        DataSetReturn = BDConexion.EjecutarDataSet(selectCommand);
                        if (DataSetReturn.Tables.Count > 0 && DataSetReturn.Tables[0].Rows.Count > 0)
                        {
                            foreach (DataRow dr in DataSetReturn.Tables[0].Rows)
                            {
                                GPinPropiedades propiedades = new GPinPropiedades();
                                if (dr[0] != DBNull.Value)
                                    propiedades.IIDPROPIEDADES = int.Parse(dr[0].ToString());

                                if (dr[1] != DBNull.Value)
                                    propiedades.VCHNOMBRE = dr[1].ToString();

                                if (dr[2] != DBNull.Value)
                                    propiedades.VCHESTADO = dr[2].ToString();

                                // The date is parsed from its string form using the current
                                // culture.
                                if (dr[3] != DBNull.Value)
                                    propiedades.DTFECHACREACION = DateTime.Parse(dr[3].ToString());

                                lstPrpiedades.Add(propiedades);
                            }
                        }
                        DataSetReturn.Dispose();
                    }
                    // On the normal path the connection is closed here. If an exception is thrown,
                    // the using block disposes it instead.
                    if (vcn.State != ConnectionState.Closed)
                        vcn.Close();
                }
            }
            catch (System.Exception)
            {
                // The original exception is rethrown unchanged, with its stack trace intact.
                throw;
            }
            return lstPrpiedades;
        }

    }
}
