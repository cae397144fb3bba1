/*
 * Runs the GPIN_Auditoria_Pin stored procedure with the request's optional filters and turns the
 * rows of its first result table into Traceability records. Each filter that is missing or blank
 * is sent as DBNull, and a missing start date becomes midnight of the current local day. Any
 * failure is rethrown as one exception that carries the method name.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Gartano.GeneracionPin.Entidades.Data;
using Gartano.GeneracionPin.Entidades.General;

namespace Gartano.GeneracionPin.Datos.General
{
    public class GpinAuditoriaDalc
    {
        /// <summary>
        /// Metodo encargado de consultar los pin.
        /// </summary>
        /// <param name="objRequestAuditoriaPin">Parametro de entrada.</param>
        /// <returns>Listado de auditorias.</returns>
        public List<Traceability> ConsultaAuditoriaDalc(RequestAuditoriaPin objRequestAuditoriaPin)
        {
            // Captures the running method only so its name can go into the error message in the
            // catch block.
            var method = new System.Diagnostics.StackFrame().GetMethod();
            List<Traceability> result = new List<Traceability>();
            try
            {
                // Builds midnight of the current local day by turning year, month and day into
                // text and parsing it back. For example, 3:45 PM on any day becomes 00:00:00 of
                // that same day.
                DateTime fechaInicio = DateTime.Parse(DateTime.Now.Year.ToString() + "-" + DateTime.Now.Month.ToString() + "-" + DateTime.Now.Day.ToString() + " 00:00:00");

                using (var oConn = new SqlConnection(DataAccess.BDConexion.CadenaConexion()))
                {
                    using (var oCommand = new SqlCommand("GPIN_Auditoria_Pin", oConn))
                    {
                        oCommand.CommandType = CommandType.StoredProcedure;
                        // Null, empty or whitespace-only text sends DBNull rather than the raw
                        // string.
                        if (!String.IsNullOrWhiteSpace(objRequestAuditoriaPin.ClienteId))
                        {
                            oCommand.Parameters.AddWithValue("P_ICLIENTEID", objRequestAuditoriaPin.ClienteId);
                        }
                        else
                            oCommand.Parameters.AddWithValue("P_ICLIENTEID", DBNull.Value);

                        // Sistema is nullable, so a missing value sends DBNull.
                        if (objRequestAuditoriaPin.Sistema != null)
                        {
                            oCommand.Parameters.AddWithValue("P_IDSISTEMA", objRequestAuditoriaPin.Sistema.Value);
                        }
                        else
                            oCommand.Parameters.AddWithValue("P_IDSISTEMA", DBNull.Value);

                        if (objRequestAuditoriaPin.Operacion != null)
                        {
                            oCommand.Parameters.AddWithValue("P_IDOPERACION", objRequestAuditoriaPin.Operacion.Value);
                        }
                        else
                            oCommand.Parameters.AddWithValue("P_IDOPERACION", DBNull.Value);

                        if (!String.IsNullOrWhiteSpace(objRequestAuditoriaPin.DatoMedioenvio))
                        {
                            oCommand.Parameters.AddWithValue("P_MEDIOENVIO", objRequestAuditoriaPin.DatoMedioenvio);
                        }
                        else
                            oCommand.Parameters.AddWithValue("P_MEDIOENVIO", DBNull.Value);

                        if (!String.IsNullOrWhiteSpace(objRequestAuditoriaPin.Metodo))
                        {
                            oCommand.Parameters.AddWithValue("P_METODO", objRequestAuditoriaPin.Metodo);
                        }
                        else
                            oCommand.Parameters.AddWithValue("P_METODO", DBNull.Value);

                        // When no start date is given, the filter falls back to today at midnight
                        // rather than to no date at all. No end-date parameter is sent.
                        if (objRequestAuditoriaPin.FechaInicial != null)
                        {
                            oCommand.Parameters.AddWithValue("P_DTFECHAINICIAL", objRequestAuditoriaPin.FechaInicial);
                        }
                        else
                            oCommand.Parameters.AddWithValue("P_DTFECHAINICIAL", fechaInicio);

                        // The connection is opened before the dataset is filled and closed
                        // straight after, so rows are mapped from the in-memory DataSet.
                        oConn.Open();
                        DataSet ds = DataAccess.BDConexion.EjecutarDataSet(oCommand);
                        if (oConn.State != ConnectionState.Closed)
                            oConn.Close();
                        // Only the first table is read. No tables or no rows leave the result
                        // empty rather than null.
                        if ((ds.Tables.Count > 0) && (ds.Tables[0].Rows.Count > 0))
                        {
                            foreach (DataRow objDataRow in ds.Tables[0].Rows)
                            {
                                // Columns are read by position, and column 0 is not mapped. A null
                                // in column 4 makes Field<DateTime> throw, while null text columns
                                // map to null. Binary ids become hex without dashes: bytes
                                // 0x1A,0x2B give "1A-2B", then "1A2B".
                                result.Add(new Traceability
                                {
                                    code = objDataRow.Field<string>(6),
                                    dataObject = objDataRow.Field<string>(7),
                                    dateProcess = objDataRow.Field<DateTime>(4),
                                    IdParentProcessTrace = objDataRow.IsNull(1) ? null : BitConverter.ToString(objDataRow.Field<byte[]>(1)).Replace("-", ""),
                                    IdProcessTrace = objDataRow.IsNull(2) ? null : BitConverter.ToString(objDataRow.Field<byte[]>(2)).Replace("-", ""),
                                    methodInvoked = objDataRow.Field<string>(3),
                                    typeProcess = objDataRow.Field<string>(5)
                                });
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // The text gets a data-layer prefix and the method name, and the original
                // exception is kept as the inner exception.
                throw new Exception("CapaDatos:: Error presentado en el método: " + method.Name + "." + ex.Message, ex);
            }

            // Returns an empty list when the procedure gives back no rows.
            return result;
        }
    }
}
