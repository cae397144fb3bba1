/*
 * Lists PIN states from ObtenerPorCamposEstadoPin, using the fields of a GpinEstadoPin entity as
 * optional filters. Each unset filter field is sent as DBNull, so the procedure receives every
 * parameter on every call and decides how NULL is treated. Rows are streamed through a
 * SqlDataReader and mapped by position into new GpinEstadoPin objects. No rows gives an empty
 * list, never null. Failures are rethrown as a "CapaDatos::" exception naming the method.
 */
using Gartano.GeneracionPin.Datos.DataAccess;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Reflection;

namespace Gartano.GeneracionPin.Datos.General
{
    /// <summary>
    /// Nombre: GpinEstadoPinDALC
    /// Fecha de Creacion: 2022/03/03
    /// Descripción: Contiene la lógica de acceso a datos para la tabla GpinEstadoPin.
    /// </summary>
    public class GpinEstadoPinDALC
    {
        public GpinEstadoPinDALC()
        {
        }
        /// <summary>
        /// Metodo que obtiene todos los estados del PIN.
        /// </summary>
        public List<Entidades.General.GpinEstadoPin> ObtenerTodosEstadosPin(Entidades.General.GpinEstadoPin objGpinEstadoPin)
        {
            List<Entidades.General.GpinEstadoPin> lstResult = new List<Entidades.General.GpinEstadoPin>();

            System.Diagnostics.StackFrame sf = new System.Diagnostics.StackFrame();
            MethodBase med = sf.GetMethod();

            try
            {
                using (SqlConnection cnnSQLConexion = new SqlConnection(BDConexion.CadenaConexion()))
                {
                    SqlDataReader objDataReader;
                    using (SqlCommand cmData = new SqlCommand("ObtenerPorCamposEstadoPin", cnnSQLConexion))
                    {
                        cmData.CommandType = System.Data.CommandType.StoredProcedure;
                        #region Parametros
                        // A null id is sent as DBNull rather than omitted, so the parameter is
                        // always present.
                        if (objGpinEstadoPin.IEstadoPinId != null)
                            DatosUtil.AddInParametro(cmData, "P_IESTADOPINID", System.Data.SqlDbType.Int, objGpinEstadoPin.IEstadoPinId);
                        else
                            DatosUtil.AddInParametro(cmData, "P_IESTADOPINID", System.Data.SqlDbType.BigInt, DBNull.Value);

                        // Empty or whitespace-only names count as no filter and go out as DBNull,
                        // so a name of "  " is never matched literally.
                        if (!string.IsNullOrWhiteSpace(objGpinEstadoPin.VchNombreEstadoPin))
                            DatosUtil.AddInParametro(cmData, "P_VCHNOMBREESTADOPIN", System.Data.SqlDbType.NVarChar, objGpinEstadoPin.VchNombreEstadoPin);
                        else
                            DatosUtil.AddInParametro(cmData, "P_VCHNOMBREESTADOPIN", System.Data.SqlDbType.NVarChar, DBNull.Value);

                        if (objGpinEstadoPin.DtFechaCreacion != null)
                            DatosUtil.AddInParametro(cmData, "P_DTFECHACREACION", System.Data.SqlDbType.DateTime, objGpinEstadoPin.DtFechaCreacion);
                        else
                            DatosUtil.AddInParametro(cmData, "P_DTFECHACREACION", System.Data.SqlDbType.DateTime, DBNull.Value);

                        #endregion

                        cnnSQLConexion.Open();
                        objDataReader = cmData.ExecuteReader();

                        // Each row must have a bigint id, a string name and a date in columns 0 to
                        // 2. GetInt64, GetString and GetDateTime throw on DBNull or on a different
                        // column type, and the catch rewraps that exception.
                        while (objDataReader.Read())
                        {
                            Entidades.General.GpinEstadoPin objResult = new Entidades.General.GpinEstadoPin()
                            {
                                IEstadoPinId = (int)objDataReader.GetInt64(0),
                                VchNombreEstadoPin = objDataReader.GetString(1),
                                DtFechaCreacion = objDataReader.GetDateTime(2)
                            };
                            lstResult.Add(objResult);
                        }
                        // The reader is closed before the connection's explicit Close below; if an
                        // exception occurs, disposal by the using blocks takes over.
                        objDataReader.Close();
                    }

                    if (cnnSQLConexion.State != System.Data.ConnectionState.Closed)
                        cnnSQLConexion.Close();
                }
            }
            catch (Exception ex)
            {
                throw new Exception("CapaDatos:: Error presentado en el método: " + med.Name + "." + ex.Message, ex);
            }
            return lstResult;
        }
    }
}
