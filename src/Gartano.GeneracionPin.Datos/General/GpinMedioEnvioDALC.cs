/*
 * Lists delivery channels from ObtenerPorCampoMediosEnvio, using the fields of a GpinMedioEnvio
 * entity as optional filters. Unset fields are sent as DBNull, so every parameter is present on
 * each call. The result set is loaded into a DataSet through BDConexion.EjecutarDataSet, and each
 * row becomes a new GpinMedioEnvio; a NULL column simply leaves that property unset. Unlike the
 * other data classes here, errors are rethrown as they are, without the "CapaDatos::" wrapper.
 */
using Gartano.GeneracionPin.Datos.DataAccess;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace Gartano.GeneracionPin.Datos.General
{
    /// <summary>
    /// Nombre: GpinMedioEnvioDALC
    /// Fecha de Creacion: 2022/05/11
    /// Descripción: Contiene la lógica de acceso a datos para la tabla GpinEnumMediosEnvio.
    /// </summary>
    public class GpinMedioEnvioDALC
    {
        public GpinMedioEnvioDALC()
        {
        }
        public List<Entidades.General.GpinMedioEnvio> ObtenerTodosMedioEnvio(Entidades.General.GpinMedioEnvio objGpinMedioEnvio)
        {
            List<Entidades.General.GpinMedioEnvio> lstGpinMedioEnvio = new List<Entidades.General.GpinMedioEnvio>();
            try
            {
                using (SqlConnection cnnSQLConexion = new SqlConnection(BDConexion.CadenaConexion()))
                {
                    using (SqlCommand cmData = new SqlCommand("ObtenerPorCampoMediosEnvio", cnnSQLConexion))
                    {
                        cmData.CommandType = CommandType.StoredProcedure;
                        #region Parámetros

                        if (objGpinMedioEnvio.IMedioEnvioId != null)
                            DatosUtil.AddInParametro(cmData, "P_IMEDIOENVIOID", System.Data.SqlDbType.BigInt, objGpinMedioEnvio.IMedioEnvioId);
                        else
                            DatosUtil.AddInParametro(cmData, "P_IMEDIOENVIOID", System.Data.SqlDbType.BigInt, DBNull.Value);

                        // A blank or whitespace-only name is treated as no filter.
                        if (!string.IsNullOrWhiteSpace(objGpinMedioEnvio.VchNombreMedioEnvio))
                            DatosUtil.AddInParametro(cmData, "P_VCHNOMBREMEDIOENVIO", System.Data.SqlDbType.NVarChar, objGpinMedioEnvio.VchNombreMedioEnvio);
                        else
                            DatosUtil.AddInParametro(cmData, "P_VCHNOMBREMEDIOENVIO", System.Data.SqlDbType.NVarChar, DBNull.Value);

                        if (objGpinMedioEnvio.IEstadoMedioEnvio != null)
                            DatosUtil.AddInParametro(cmData, "P_IESTADOMEDIOENVIO", System.Data.SqlDbType.Int, objGpinMedioEnvio.IEstadoMedioEnvio);
                        else
                            DatosUtil.AddInParametro(cmData, "P_IESTADOMEDIOENVIO", System.Data.SqlDbType.Int, DBNull.Value);

                        if (objGpinMedioEnvio.dtFechaCreacion != null)
                            DatosUtil.AddInParametro(cmData, "P_DTFECHACREACION", System.Data.SqlDbType.DateTime, objGpinMedioEnvio.dtFechaCreacion);
                        else
                            DatosUtil.AddInParametro(cmData, "P_DTFECHACREACION", System.Data.SqlDbType.DateTime, DBNull.Value);

                        #endregion

                        cnnSQLConexion.Open();
                        DataSet ds = BDConexion.EjecutarDataSet(cmData);
                        // No table or no rows leaves the list empty, so the method returns an
                        // empty list rather than null.
                        if (ds.Tables.Count > 0)
                        {
                            if (ds.Tables[0].Rows.Count > 0)
                            {
                                foreach (DataRow dr in ds.Tables[0].Rows)
                                {

                                    // A fresh entity is created per row, so properties for NULL
                                    // columns stay at their defaults instead of carrying over from
                                    // the previous row.
                                    Entidades.General.GpinMedioEnvio objMedioEnvio = new Entidades.General.GpinMedioEnvio();

                                    // Columns are converted through their string form: column 0
                                    // with long.Parse, column 2 with int.Parse and column 3 with
                                    // DateTime.Parse in the current culture. A value that does not
                                    // parse throws FormatException, which the catch passes on
                                    // unchanged.
                                    if (dr[0] != DBNull.Value)
                                        objMedioEnvio.IMedioEnvioId = long.Parse(dr[0].ToString());

                                    if (dr[1] != DBNull.Value)
                                        objMedioEnvio.VchNombreMedioEnvio = dr[1].ToString();

                                    if (dr[2] != DBNull.Value)
                                        objMedioEnvio.IEstadoMedioEnvio = int.Parse(dr[2].ToString());

                                    if (dr[3] != DBNull.Value)
                                        objMedioEnvio.dtFechaCreacion = DateTime.Parse(dr[3].ToString());

                                    lstGpinMedioEnvio.Add(objMedioEnvio);
                                }
                            }
                        }
                        ds.Dispose();
                    }

                    if (cnnSQLConexion.State != ConnectionState.Closed)
                        cnnSQLConexion.Close();
                }
            }
            catch
            {

                // A bare throw rethrows the original exception with its stack trace intact, so
                // callers see the provider's exception type directly rather than a wrapped
                // Exception.
                throw;
            }
            return lstGpinMedioEnvio;
        }

    }

}
