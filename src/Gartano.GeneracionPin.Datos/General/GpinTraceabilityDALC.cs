/*
 * Writes one traceability record by calling the INSERT_TRACEABILITY_SP stored procedure and
 * checking its text result. The connection string comes from BDConexion.CadenaConexion, the
 * record's fields become input parameters, and the procedure reports success through the @voRESULT
 * output parameter. Any failure, including a result other than OK, surfaces as an exception whose
 * message names the method.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Reflection;
using System.Diagnostics;
using Gartano.GeneracionPin.Datos.DataAccess;
using E = Gartano.GeneracionPin.Entidades.Data;

namespace Gartano.GeneracionPin.Datos.General
{
    public class GpinTraceabilityDALC
    {
        /// <summary>
        ///     Description: MethodIntended to traceability record
        /// </summary>
        /// <param name="objTraceability">Object traceability</param>
        /// <returns>String: Output</returns>
        public string InsertTraceability(E.Traceability objTraceability)
        {
            // success control variable
            string ReturnValue = string.Empty;
            // Captures the current method so error messages can name it.
            var method = new StackFrame().GetMethod(); 

            try
            {

                using (SqlConnection cnnConexion = new SqlConnection(BDConexion.CadenaConexion()))
                {
                    using (SqlCommand cmmComando = new SqlCommand("INSERT_TRACEABILITY_SP", cnnConexion))
                    {
                        cmmComando.CommandType = CommandType.StoredProcedure;
                        cmmComando.Connection = cnnConexion;

                        // Null trace ids are sent as DBNull so the procedure receives SQL NULL;
                        // the other fields are passed as they are.
                        cmmComando.Parameters.Add("@viID_PARENTPROCESSTRACE", SqlDbType.VarChar).Value = (object)objTraceability.IdParentProcessTrace ?? DBNull.Value;
                        cmmComando.Parameters.Add("@viID_PROCESSTRACE", SqlDbType.VarChar).Value = (object)objTraceability.IdProcessTrace ?? DBNull.Value;
                        cmmComando.Parameters.Add("@viMETHOD_INVOKED", SqlDbType.VarChar).Value = objTraceability.methodInvoked;
                        // SqlDbType.Date keeps only the date part of dateProcess.
                        cmmComando.Parameters.Add("@viDATE_PROCESS", SqlDbType.Date).Value = objTraceability.dateProcess;
                        cmmComando.Parameters.Add("@viTYPE_PROCESS", SqlDbType.VarChar).Value = objTraceability.typeProcess;
                        cmmComando.Parameters.Add("@viCODE", SqlDbType.VarChar).Value = objTraceability.code;
                        cmmComando.Parameters.Add("@viDATAOBJECT", SqlDbType.Text).Value = objTraceability.dataObject;

                        // Size 1000 is needed for a VarChar output parameter to receive text.
                        cmmComando.Parameters.Add("@voRESULT", SqlDbType.VarChar, 1000).Direction = ParameterDirection.Output;
                        

                        cnnConexion.Open();
                        cmmComando.ExecuteNonQuery();

                        // If the procedure leaves the output NULL, ToString yields an empty
                        // string, which fails the OK check.
                        ReturnValue = cmmComando.Parameters["@voRESULT"].Value.ToString();

                        //Validamos la respuesta del SP 
                        if (ReturnValue != "OK")
                        {
                            throw new Exception("CapaDatos:: Error presentado en el método: " + method.Name + "." + ReturnValue);
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // This also catches the exception thrown for a non-OK result and wraps it again,
                // keeping the original as InnerException.
                throw new Exception("CapaDatos:: Error presentado en el método: " + method.Name + "." + ex.Message, ex);
            }
            // Return Method
            return ReturnValue;
        }
    }
}
