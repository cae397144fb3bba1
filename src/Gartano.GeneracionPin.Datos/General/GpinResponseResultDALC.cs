/*
 * Looks up validation message records through the ObtenerXCampoValidacionMensaje stored procedure.
 * The id, internal code, public code and description of an ExcepcionResult sample object are sent
 * as filters, each replaced by DBNull.Value when null or blank. Rows from the first result table
 * are mapped by position into new ExcepcionResult objects, with every text field trimmed. The
 * method returns the collected list, which is empty when no rows match.
 */
using Gartano.GeneracionPin.Datos.DataAccess;
using Gartano.GeneracionPin.Entidades.General;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace Gartano.GeneracionPin.Datos.General
{
    public class GpinResponseResultDALC
    {
        /// <summary>
        /// The result columns are expected in the order message id, internal code, public code and
        /// description, and they are read by ordinal 0 to 3.
        /// </summary>
        public List<ExcepcionResult> ObtenerTodosExcepcionResult(ExcepcionResult objExcepcionResult)
        {
            List<ExcepcionResult> lstExcepcionResult = new List<ExcepcionResult>();
            try
            {
                using (SqlConnection vcn = new SqlConnection(BDConexion.CadenaConexion()))
                {
                    #region Handling SqlCommand
                    using (SqlCommand selectCommand = new SqlCommand("ObtenerXCampoValidacionMensaje", vcn))
                    {
                        selectCommand.CommandType = CommandType.StoredProcedure;
                        selectCommand.Connection = vcn;
                        // The message id filter is sent as an Int parameter, while the returned id
                        // at ordinal 0 is parsed with long.Parse.
                        if (objExcepcionResult.ValidacionMsgId.HasValue)
                            DatosUtil.AddInParametro(selectCommand, "P_IVALIDACIONMSGID", SqlDbType.Int, objExcepcionResult.ValidacionMsgId.Value);
                        else
                            DatosUtil.AddInParametro(selectCommand, "P_IVALIDACIONMSGID", SqlDbType.Int, DBNull.Value);

                        if (!string.IsNullOrWhiteSpace(objExcepcionResult.CodigoInterno))
                            DatosUtil.AddInParametro(selectCommand, "P_VCHCODIGOINTERNOAPP", SqlDbType.NVarChar, objExcepcionResult.CodigoInterno);
                        else
                            DatosUtil.AddInParametro(selectCommand, "P_VCHCODIGOINTERNOAPP", SqlDbType.NVarChar, DBNull.Value);

                        if (!string.IsNullOrWhiteSpace(objExcepcionResult.Codigo))
                            DatosUtil.AddInParametro(selectCommand, "P_VCHCODIGOPUBLICO", SqlDbType.Int, objExcepcionResult.Codigo);
                        else
                            DatosUtil.AddInParametro(selectCommand, "P_VCHCODIGOPUBLICO", SqlDbType.Int, DBNull.Value);

                        if (!string.IsNullOrWhiteSpace(objExcepcionResult.Descripcion))
                            DatosUtil.AddInParametro(selectCommand, "P_VCHDESCRIPCION", SqlDbType.NVarChar, objExcepcionResult.Descripcion);
                        else
                            DatosUtil.AddInParametro(selectCommand, "P_VCHDESCRIPCION", SqlDbType.NVarChar, DBNull.Value);

                        // The connection is opened only after all four parameters have been added.
                        vcn.Open();
                        #endregion

                        // Only Tables[0] is read, so any further result sets from the procedure
                        // are ignored.
                        var dataSetReturn = BDConexion.EjecutarDataSet(selectCommand);
                        if (dataSetReturn.Tables.Count > 0 && dataSetReturn.Tables[0].Rows.Count > 0)
                        {
                            foreach (DataRow dr in dataSetReturn.Tables[0].Rows)
                            {
                                ExcepcionResult objExcepcion = new ExcepcionResult();
                                if (dr[0] != DBNull.Value)
                                    objExcepcion.ValidacionMsgId = long.Parse(dr[0].ToString());

                                // Leading and trailing whitespace is removed from each text
                                // column. For example, a stored code of "E01  " comes back as
                                // "E01".
                                if (dr[1] != DBNull.Value)
                                    objExcepcion.CodigoInterno = dr[1].ToString().Trim();

                                if (dr[2] != DBNull.Value)
                                    objExcepcion.Codigo = dr[2].ToString().Trim();

                                if (dr[3] != DBNull.Value)
                                    objExcepcion.Descripcion = dr[3].ToString().Trim();

                                lstExcepcionResult.Add(objExcepcion);
                            }
                        }
                        // The DataSet is disposed once its rows have been copied into the list,
                        // because the returned objects hold no reference to it.
                        dataSetReturn.Dispose();
                    }
                    if (vcn.State != ConnectionState.Closed)
                        vcn.Close();
                }
            }
            catch (System.Exception)
            {
                // A bare throw rethrows the original exception and keeps its stack trace for the
                // caller.
                throw;
            }
            return lstExcepcionResult;
        }

    }
}
