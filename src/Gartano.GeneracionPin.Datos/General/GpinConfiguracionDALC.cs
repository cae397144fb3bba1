/*
 * Reads configuration values from the database in two ways. By variable name, it uses
 * GPIN_CONFIG_obtenerVariable, which returns a scalar. By numeric id, it uses
 * GPIN_ObtenerParametros, which answers through output parameters and flags whether the value must
 * pass through Security.UnencryptionString first. Both methods open a fresh connection per call
 * and rewrap any exception with a "CapaDatos::" message carrying the method name.
 */
using Gartano.GeneracionPin.Datos.DataAccess;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Reflection;

namespace Gartano.GeneracionPin.Datos.General
{
    /// <summary>
    /// Nombre: GpinConfiguracionDALC
    /// Fecha de Creacion: 2022/05/19
    /// Descripción: Contiene la lógica de acceso a datos para la tabla GpinConfiguracion.
    /// </summary>
    public class GpinConfiguracionDALC
    {
        public GpinConfiguracionDALC()
        {
        }
        public string ObtenerParametro(string strNombreParametro)
        { 

            System.Diagnostics.StackFrame sf = new System.Diagnostics.StackFrame();
            MethodBase med = sf.GetMethod();
            // The compiler accepts this unassigned declaration because every path either assigns
            // it inside the try or leaves through the throw in the catch.
            string strValorParametro;

            try
            {
                using (SqlConnection cnnSQLConexion = new SqlConnection(BDConexion.CadenaConexion()))
                {
                    using (SqlCommand cmData = new SqlCommand("GPIN_CONFIG_obtenerVariable", cnnSQLConexion))
                    {

                        cmData.CommandType = CommandType.StoredProcedure;
                        DatosUtil.AddInParametro(cmData, "P_VCHNOMBREVARIABLE", SqlDbType.VarChar, strNombreParametro);
                        cnnSQLConexion.Open();
                        // ExecuteScalar yields the first column of the first row. Convert.ToString
                        // maps both a missing row (null) and a NULL column (DBNull) to an empty
                        // string, so an unknown name returns "" rather than throwing.
                        strValorParametro = Convert.ToString(cmData.ExecuteScalar());

                    }
                    if (cnnSQLConexion.State != ConnectionState.Closed)
                        cnnSQLConexion.Close();
                }
            }
            catch (Exception ex)
            {
                throw new Exception("CapaDatos:: Error presentado en el método: " + med.Name + "." + ex.Message, ex);
            }
            return strValorParametro;
        }

        public string GetParameter(int intIdParameter)
        {
            string result = string.Empty;
            System.Diagnostics.StackFrame sf = new System.Diagnostics.StackFrame();
            MethodBase med = sf.GetMethod();
            try
            {
                using (SqlConnection cnnSQLConexion = new SqlConnection(BDConexion.CadenaConexion()))
                {
                    using (SqlCommand cmData = new SqlCommand("GPIN_ObtenerParametros", cnnSQLConexion))
                    {

                        cmData.CommandType = CommandType.StoredProcedure;

                        DatosUtil.AddInParametro(cmData, "viIDPARAMETER", SqlDbType.Int, intIdParameter);
                        DatosUtil.AddOutParametro(cmData, "voRESULT", SqlDbType.VarChar, null, 1000);
                        DatosUtil.AddOutParametro(cmData, "voVALUE", SqlDbType.VarChar, null, 1000);
                        // voTRANSLATED is the flag read below to choose how voVALUE is returned.
                        DatosUtil.AddOutParametro(cmData, "voTRANSLATED", SqlDbType.Int, null);

                        cnnSQLConexion.Open();
                        cmData.ExecuteNonQuery();

                        // Only a flag of exactly 1 sends voVALUE through
                        // Security.UnencryptionString; 0 or any other number returns the raw text.
                        // A NULL flag makes Convert.ToInt32 throw InvalidCastException, which the
                        // catch rewraps.
                        if (Convert.ToInt32(cmData.Parameters["voTRANSLATED"].Value) == 1)
                        {
                            result = Security.UnencryptionString(cmData.Parameters["voVALUE"].Value.ToString());
                        }
                        else
                        {
                            result = cmData.Parameters["voVALUE"].Value.ToString();
                        }


                    }
                    if (cnnSQLConexion.State != ConnectionState.Closed)
                        cnnSQLConexion.Close();
                }

            }
            catch (Exception ex)
            {
                throw new Exception("CapaDatos:: Error presentado en el método: " + med.Name + "." + ex.Message, ex);
            }

            return result;
        }
    }
}
