/*
 * Writes one error record (user, method, message and creation date) through the
 * GPIN_LOGERROR_Insertar stored procedure on a fresh connection. A failure while logging is not
 * swallowed. It is rethrown as a new exception with the "CapaDatos::" prefix and the method name,
 * so code that logs from inside its own catch block can receive a second exception.
 */
using Gartano.GeneracionPin.Datos.DataAccess;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Reflection;

namespace Gartano.GeneracionPin.Datos.General
{
    public class GpinLogErrorDALC
    {
        public GpinLogErrorDALC()
        {
        }

        /// <summary>
        /// Insertar en GpinLogError
        /// </summary>
        public void InsertarLogErrores(Entidades.General.GpinLogError objError)
        {

            System.Diagnostics.StackFrame sf = new System.Diagnostics.StackFrame();
            MethodBase med = sf.GetMethod();

            try
            {
                using (SqlConnection cnnSQLConexion = new SqlConnection(BDConexion.CadenaConexion()))
                {
                    using (SqlCommand cmData = new SqlCommand("GPIN_LOGERROR_Insertar", cnnSQLConexion))
                    {
                        cmData.CommandType = CommandType.StoredProcedure;
                        DatosUtil.AddInParametro(cmData, "P_VCHUSUARIO", System.Data.SqlDbType.VarChar, objError.Usuario);
                        DatosUtil.AddInParametro(cmData, "P_VCHMETODO", System.Data.SqlDbType.VarChar, objError.Metodo);
                        // The error text is sent as NVarChar, while user and method go as VarChar,
                        // so only the message is passed as Unicode.
                        DatosUtil.AddInParametro(cmData, "P_VCHERROR", System.Data.SqlDbType.NVarChar, objError.MensajeError);
                        // The creation date comes from the entity, not the database clock, so the
                        // caller sets the timestamp.
                        DatosUtil.AddInParametro(cmData, "P_DTFECHACREACION", System.Data.SqlDbType.DateTime, objError.FechadeCreacion);
                        cnnSQLConexion.Open();
                        cmData.ExecuteNonQuery();

                    }
                    if (cnnSQLConexion.State != ConnectionState.Closed)
                        cnnSQLConexion.Close();
                }
            }
            catch (Exception ex)
            {
                throw new Exception("CapaDatos:: Error presentado en el método: " + med.Name + "." + ex.Message, ex);
            }

        }

    }
}
