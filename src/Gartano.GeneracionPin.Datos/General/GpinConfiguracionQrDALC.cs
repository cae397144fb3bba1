/*
 * Handles three data operations around QR codes: storing a generated QR for a client PIN, loading
 * the QR rendering settings for an operation system, and fetching the security key for a system.
 * Each runs a single stored procedure on its own connection. The insert and the key lookup use
 * ExecuteNonQuery, and the key lookup then reads an output parameter. The settings lookup maps one
 * row of a SqlDataReader onto a GpinConfiguracionQR entity by column position. Exceptions are
 * rewrapped with a "CapaDatos::" prefix and the method name, keeping the original as the inner
 * exception.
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
    /// Nombre: GpinConfiguracionQrDALC
    /// Fecha de Creacion: 2022/05/03
    /// Descripción: Contiene la lógica de acceso a datos para la tabla GpinConfiguracionQr.
    /// </summary>
    public class GpinConfiguracionQrDALC
    {
        public GpinConfiguracionQrDALC()
        {
        }

        /// <summary>
        /// Saves the QR text against an existing client PIN id. The return is the literal "OK"
        /// whenever the procedure completes; any failure surfaces as an exception, not as another
        /// string.
        /// </summary>
        public string GpinQRInsertar(long lngClientePinId, string strQr)
        {
            string strResultado = string.Empty;

            System.Diagnostics.StackFrame sf = new System.Diagnostics.StackFrame();
            MethodBase med = sf.GetMethod();

            try
            {
                using (SqlConnection cnnSQLConexion = new SqlConnection(BDConexion.CadenaConexion()))
                {
                    using (SqlCommand cmData = new SqlCommand("GPIN_ClienteQR_Insertar", cnnSQLConexion))
                    {

                        cmData.CommandType = CommandType.StoredProcedure;
                        DatosUtil.AddInParametro(cmData, "viICLIENTEPINID", SqlDbType.BigInt, lngClientePinId);
                        // The QR is sent as NVarChar, so Unicode characters in strQr are
                        // preserved.
                        DatosUtil.AddInParametro(cmData, "viCQR", SqlDbType.NVarChar, strQr);
                        cnnSQLConexion.Open();
                        cmData.ExecuteNonQuery();
                        strResultado = "OK";

                    }
                    if (cnnSQLConexion.State != ConnectionState.Closed)
                        cnnSQLConexion.Close();
                }
            }
            catch (Exception ex)
            {
                throw new Exception("CapaDatos:: Error presentado en el método: " + med.Name + "." + ex.Message, ex);
            }
            return strResultado;
        }

        /// <summary>
        /// Returns a GpinConfiguracionQR for the operation system; when the procedure returns no
        /// rows, the object comes back with every property left at its default.
        /// </summary>
        public GpinConfiguracionQR GPIN_ConfiguracionQR_Consultar( int intSistemaOperacionId)
        {
            GpinConfiguracionQR objConfigQR = new GpinConfiguracionQR();
 
            System.Diagnostics.StackFrame sf = new System.Diagnostics.StackFrame();
            MethodBase med = sf.GetMethod();

            try
            {
                using (SqlConnection cnnSQLConexion = new SqlConnection(BDConexion.CadenaConexion()))
                {
                    using (SqlCommand cmData = new SqlCommand("GPIN_ConfigQRConsulta", cnnSQLConexion))
                    {
                        cmData.CommandType = CommandType.StoredProcedure;
                        DatosUtil.AddInParametro(cmData, "viISISTEMAOPERACIONID", SqlDbType.Int, intSistemaOperacionId);
                        cnnSQLConexion.Open();
                        SqlDataReader datos = cmData.ExecuteReader();

                        // Only the first row is read, even if more come back. Columns are read by
                        // position and must match the procedure's order: 0 and 1 as bigint, and 2
                        // to 11 as strings. A NULL in any of them makes GetInt64 or GetString
                        // throw, which the catch rewraps.
                        if (datos.HasRows)
                        {
                            datos.Read();
                            objConfigQR.IIdConfiguracionQR = datos.GetInt64(0); 
                            objConfigQR.ISistemaOperacionId = datos.GetInt64(1);
                            objConfigQR.VColorLetra = datos.GetString(2);
                            objConfigQR.VColorFondo = datos.GetString(3);
                            objConfigQR.VAncho = datos.GetString(4);
                            objConfigQR.VMargenIzq = datos.GetString(5);
                            // The right and top margin values (columns 6 and 7) are trimmed of
                            // surrounding whitespace; the other string columns are kept exactly as
                            // returned.
                            objConfigQR.VMargenDer = datos.GetString(6).Trim();
                            objConfigQR.VMargenSup = datos.GetString(7).Trim();
                            objConfigQR.VMargenInf = datos.GetString(8);
                            objConfigQR.VNivelComplejidad = datos.GetString(9);
                            objConfigQR.VMensajeEMail = datos.GetString(10);
                            objConfigQR.VMensajeSms = datos.GetString(11);
                        }
                        datos.Close();
                    }
                    if (cnnSQLConexion.State != ConnectionState.Closed)
                        cnnSQLConexion.Close();
                }
            }
            catch (Exception ex)
            {
                throw new Exception("CapaDatos:: Error presentado en el método: " + med.Name + "." + ex.Message, ex);
            }
            return objConfigQR;
        }

        /// <summary>
        /// Returns the security key stored for a system as text; a NULL voLLAVE comes back as an
        /// empty string because DBNull.ToString() is empty.
        /// </summary>
        public string ObtenerLlaveSeguridadDALC(long? lngSistemaId)
        {
            string strLlaveSeguridad = string.Empty;

            System.Diagnostics.StackFrame sf = new System.Diagnostics.StackFrame();
            MethodBase med = sf.GetMethod();

            try
            {
                using (SqlConnection cnnSQLConexion = new SqlConnection(BDConexion.CadenaConexion()))
                {
                    using (SqlCommand cmData = new SqlCommand("OBTENER_LLAVE_SEGURIDAD", cnnSQLConexion))
                    {
                        cmData.CommandType = CommandType.StoredProcedure;
                        DatosUtil.AddInParametro(cmData, "viISISTEMAID", SqlDbType.BigInt, lngSistemaId);
                        DatosUtil.AddOutParametro(cmData, "voLLAVE", SqlDbType.NVarChar, 1000);
                        cnnSQLConexion.Open();
                        cmData.ExecuteNonQuery();
                        strLlaveSeguridad = cmData.Parameters["voLLAVE"].Value.ToString();
                    }
                    if (cnnSQLConexion.State != ConnectionState.Closed)
                        cnnSQLConexion.Close();
                }
            }
            catch (Exception ex)
            {
                throw new Exception("CapaDatos:: Error presentado en el método: " + med.Name + "." + ex.Message, ex);
            }
            return strLlaveSeguridad;
        }
    }
}
