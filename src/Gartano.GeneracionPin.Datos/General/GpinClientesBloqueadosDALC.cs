/*
 * Blocks, unblocks and checks a client's blocked status per operation system, and reads the time
 * of the client's latest PIN, through four stored procedures. Block, unblock and the blocked check
 * all send the same pair of inputs taken from a GpinClientesBloqueados entity: SistemaOperacionId
 * as BigInt and ClienteId as VarChar. Each of these three reads a single output parameter named
 * voRESULT after the procedure runs. The last-PIN lookup instead takes system, operation and
 * client separately and reads a result set. Each method opens its own connection, and every
 * exception is rewrapped with a "CapaDatos::" message naming the method, with the original as the
 * inner exception.
 */
using Gartano.GeneracionPin.Datos.DataAccess;
using Gartano.GeneracionPin.Entidades.General;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Reflection;

namespace Gartano.GeneracionPin.Datos.General
{
    /// <summary>
    /// Nombre: GpinClientesBloqueadosDALC
    /// Fecha de Creacion: 2022/07/15
    /// Descripción: Contiene la lógica de acceso a datos para la tabla GpinClientesBloqueados.
    /// </summary>
    public class GpinClientesBloqueadosDALC
    {
        /// <summary>
        /// Inserts a block for the client and returns whatever text GPIN_CliBloqueadosInsert writes
        /// into voRESULT. This method does not interpret that text, so callers decide what counts
        /// as success.
        /// </summary>
        public string BloquearCliente(GpinClientesBloqueados objGpinClientesBloqueados)
        {
            string strMensaje = "";
            System.Diagnostics.StackFrame sf = new System.Diagnostics.StackFrame();
            MethodBase med = sf.GetMethod();
            try
            {
                using (SqlConnection cnnSQLConexion = new SqlConnection(BDConexion.CadenaConexion()))
                {
                    using (SqlCommand cmData = new SqlCommand("GPIN_CliBloqueadosInsert", cnnSQLConexion))
                    {
                        cmData.CommandType = CommandType.StoredProcedure;
                        DatosUtil.AddInParametro(cmData, "viIIDSISTEMAOPERACION", System.Data.SqlDbType.BigInt, objGpinClientesBloqueados.SistemaOperacionId);
                        DatosUtil.AddInParametro(cmData, "viICLIENTEID", SqlDbType.VarChar, objGpinClientesBloqueados.ClienteId);
                        // voRESULT is registered as an output parameter, and its Value is only
                        // populated after ExecuteNonQuery returns, which is why it is read
                        // afterwards.
                        DatosUtil.AddOutParametro(cmData, "voRESULT", SqlDbType.VarChar, null, 1000);

                        cnnSQLConexion.Open();
                        cmData.ExecuteNonQuery();
                        // Value.ToString() turns a NULL output (DBNull) into an empty string
                        // rather than throwing.
                        strMensaje = cmData.Parameters["voRESULT"].Value.ToString();
                    }
                    // This Close runs only on the success path; if anything throws earlier,
                    // disposal by the using block closes the connection instead.
                    if (cnnSQLConexion.State != ConnectionState.Closed)
                        cnnSQLConexion.Close();
                }
            }
            catch (Exception ex)
            {
                throw new Exception("CapaDatos:: Error presentado en el método: " + med.Name + "." + ex.Message, ex);
            }
            return strMensaje;
        }
        /// <summary>
        /// Returns the integer the procedure places in voRESULT; the meaning of specific values is
        /// decided by GPIN_CliBloqueados_Consulta, not here.
        /// </summary>
        public int ConsultaClienteBloqueado(GpinClientesBloqueados objGpinClientesBloqueados)
        {
            int intRestsult = 0;
            System.Diagnostics.StackFrame sf = new System.Diagnostics.StackFrame();
            MethodBase med = sf.GetMethod();
            try
            {
                using (SqlConnection cnnSQLConexion = new SqlConnection(BDConexion.CadenaConexion()))
                {
                    using (SqlCommand cmData = new SqlCommand("GPIN_CliBloqueados_Consulta", cnnSQLConexion))
                    {
                        cmData.CommandType = CommandType.StoredProcedure;
                        DatosUtil.AddInParametro(cmData, "viIIDSISTEMAOPERACION", System.Data.SqlDbType.BigInt, objGpinClientesBloqueados.SistemaOperacionId);
                        DatosUtil.AddInParametro(cmData, "viICLIENTEID", SqlDbType.VarChar, objGpinClientesBloqueados.ClienteId);
                        DatosUtil.AddOutParametro(cmData, "voRESULT", SqlDbType.Int, null, 1000);

                        cnnSQLConexion.Open();
                        cmData.ExecuteNonQuery();
                        // The output is converted through its string form, so a NULL voRESULT
                        // becomes "" and Convert.ToInt32 throws a FormatException, which the catch
                        // below rewraps.
                        intRestsult = Convert.ToInt32(cmData.Parameters["voRESULT"].Value.ToString());
                    }
                    if (cnnSQLConexion.State != ConnectionState.Closed)
                        cnnSQLConexion.Close();
                }
            }
            catch (Exception ex)
            {
                throw new Exception("CapaDatos:: Error presentado en el método: " + med.Name + "." + ex.Message, ex);
            }
            return intRestsult;
        }
        /// <summary>
        /// Removes the client's block through GPIN_CliBloqueadosEliminar, using the same inputs as
        /// BloquearCliente, and returns the procedure's voRESULT text unchanged.
        /// </summary>
        public string DesbloquearCliente(GpinClientesBloqueados objGpinClientesBloqueados)
        {
            string strMensaje = "";
            System.Diagnostics.StackFrame sf = new System.Diagnostics.StackFrame();
            MethodBase med = sf.GetMethod();
            try
            {
                using (SqlConnection cnnSQLConexion = new SqlConnection(BDConexion.CadenaConexion()))
                {
                    using (SqlCommand cmData = new SqlCommand("GPIN_CliBloqueadosEliminar", cnnSQLConexion))
                    {
                        cmData.CommandType = CommandType.StoredProcedure;
                        DatosUtil.AddInParametro(cmData, "viIIDSISTEMAOPERACION", System.Data.SqlDbType.BigInt, objGpinClientesBloqueados.SistemaOperacionId);
                        DatosUtil.AddInParametro(cmData, "viICLIENTEID", SqlDbType.VarChar, objGpinClientesBloqueados.ClienteId);
                        DatosUtil.AddOutParametro(cmData, "voRESULT", SqlDbType.VarChar, null, 1000);

                        cnnSQLConexion.Open();
                        cmData.ExecuteNonQuery();
                        strMensaje = cmData.Parameters["voRESULT"].Value.ToString();
                    }
                    if (cnnSQLConexion.State != ConnectionState.Closed)
                        cnnSQLConexion.Close();
                }
            }
            catch (Exception ex)
            {
                throw new Exception("CapaDatos:: Error presentado en el método: " + med.Name + "." + ex.Message, ex);
            }
            return strMensaje;
        }
        /// <summary>
        /// Returns the timestamp of the client's most recent PIN for the given system and
        /// operation. If no row with a non-null second column comes back, it returns
        /// default(DateTime), that is DateTime.MinValue, which is how callers can recognise "no
        /// PIN".
        /// </summary>
        public DateTime ConsultaUltimoPinCliente(long? lngSistema, long? lngOperacion, string strClienteId)
        {
            DateTime dtUltimoPin = new DateTime();

            System.Diagnostics.StackFrame sf = new System.Diagnostics.StackFrame();
            MethodBase med = sf.GetMethod();

            try
            {
                using (SqlConnection cnnSQLConexion = new SqlConnection(BDConexion.CadenaConexion()))
                {
                    using (SqlCommand cmData = new SqlCommand("GPIN_ClientePin_UltimoPin", cnnSQLConexion))
                    {
                        cmData.CommandType = CommandType.StoredProcedure;
                        // Null system or operation ids are passed to DatosUtil.AddInParametro as
                        // null nullable longs; this method does no DBNull substitution of its own.
                        DatosUtil.AddInParametro(cmData, "viIIDSISTEMA", System.Data.SqlDbType.BigInt, lngSistema);
                        DatosUtil.AddInParametro(cmData, "viIIDOPERACION", System.Data.SqlDbType.BigInt, lngOperacion);
                        DatosUtil.AddInParametro(cmData, "viICLIENTEID", SqlDbType.VarChar, strClienteId);
                        cnnSQLConexion.Open();
                        DataSet ds = BDConexion.EjecutarDataSet(cmData);
                        if (ds.Tables.Count > 0)
                        {
                            if (ds.Tables[0].Rows.Count > 0)
                            {
                                // Only the second column (index 1) is used. Its value is turned
                                // into text and back with DateTime.Parse, both in the current
                                // culture, and if several rows come back the last non-null one
                                // wins.
                                foreach (DataRow dr in ds.Tables[0].Rows)
                                {
                                    if (dr[1] != DBNull.Value)
                                        dtUltimoPin = DateTime.Parse(dr[1].ToString());
                                }
                            }
                        }
                        ds.Dispose();
                    }
                    if (cnnSQLConexion.State != ConnectionState.Closed)
                        cnnSQLConexion.Close();
                }
            }
            catch (Exception ex)
            {
                throw new Exception("CapaDatos:: Error presentado en el método: " + med.Name + "." + ex.Message, ex);
            }
            return dtUltimoPin;
        }
    }
}
