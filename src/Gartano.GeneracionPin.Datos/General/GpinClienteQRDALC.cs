/*
 * Looks up the QR text stored for a client and PIN by calling the GPIN_ClienteQR_Consulta stored
 * procedure, with both values passed as VarChar inputs. The first column of the returned rows
 * becomes the result, and an empty result set gives an empty string. Any failure is rethrown as a
 * new Exception whose message starts with "CapaDatos::" and the current method's name, with the
 * original kept as the inner exception.
 */
using Gartano.GeneracionPin.Datos.DataAccess;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Reflection;

namespace Gartano.GeneracionPin.Datos.General
{
    /// <summary>
    /// Nombre: GpinClienteQRDALC
    /// Fecha de Creacion: 2022/04/27
    /// Descripción: Contiene la lógica de acceso a datos para la tabla GpinClienteQR.
    /// </summary>
    public class GpinClienteQRDALC
    {
        public GpinClienteQRDALC()
        {
        }
        public string GpinClienteQRConsultarDALC(string strClienteId, string strPin)
        {
            string strQr = string.Empty;

            // A StackFrame built with no arguments describes the current method, so med.Name
            // supplies the method name used in the wrapped error message.
            System.Diagnostics.StackFrame sf = new System.Diagnostics.StackFrame();
            MethodBase med = sf.GetMethod();

            try
            {
                using (SqlConnection cnnSQLConexion = new SqlConnection(BDConexion.CadenaConexion()))
                {
                    using (SqlCommand cmData = new SqlCommand("GPIN_ClienteQR_Consulta", cnnSQLConexion))
                    {

                        cmData.CommandType = CommandType.StoredProcedure;
                        DatosUtil.AddInParametro(cmData, "viICLIENTEID", SqlDbType.VarChar, strClienteId);
                        DatosUtil.AddInParametro(cmData, "viPIN", SqlDbType.VarChar, strPin);
                        cnnSQLConexion.Open();
                        DataSet ds = BDConexion.EjecutarDataSet(cmData);
                        if (ds.Tables.Count > 0)
                        {
                            if (ds.Tables[0].Rows.Count > 0)
                            {
                                // Every row is visited, and each non-null first column overwrites
                                // strQr, so the last non-null value wins. For example, rows "A",
                                // NULL, "B" give "B", and rows that are all NULL leave
                                // string.Empty.
                                foreach (DataRow dr in ds.Tables[0].Rows)
                                {
                                    if (dr[0] != DBNull.Value)
                                        strQr = dr[0].ToString();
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
            return strQr;
        }
    }
}
