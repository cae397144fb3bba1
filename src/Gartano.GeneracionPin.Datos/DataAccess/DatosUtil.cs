/*
 * Extension helpers that create commands bound to a connection and append typed parameters to
 * them, plus a class grouping a command with two strings. The three Add methods differ only in the
 * direction they set, and each appends to the command's Parameters collection in call order.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace Gartano.GeneracionPin.Datos.DataAccess
{
    /// <summary>
    ///     Description: Clase que contiene el llamado de la cadena de conexion usando sqlconnection    
    /// </summary>
    internal static class DatosUtil
    {
        public static void AddInParametro(this SqlCommand cmmComando, string strNombre, SqlDbType dbtTipo, object objValor = null, Int32? intPrecision = null)
        {
            SqlParameter parametro = new SqlParameter{Direction = ParameterDirection.Input,
                                                      ParameterName = strNombre,
                                                      SqlDbType = dbtTipo,
                                                      Value = objValor };
            
            if (intPrecision != null)
            {
                parametro.Size = Convert.ToInt32(intPrecision);
            }
            
            cmmComando.Parameters.Add(parametro);
        }
        /// <summary>
        /// After execution the value returned by the database replaces objValor. Variable-length
        /// output types such as VarChar need intPrecision, because ADO.NET rejects an output
        /// parameter of those types with size 0.
        /// </summary>
        public static void AddOutParametro(this SqlCommand cmmComando, string strNombre, SqlDbType dbtTipo, object objValor = null, Int32? intPrecision = null)
        {
            SqlParameter parametro = new SqlParameter{Direction = ParameterDirection.Output,
                                                      ParameterName = strNombre,
                                                      SqlDbType = dbtTipo,
                                                      Value = objValor };
            
            if (intPrecision != null)
            {
                parametro.Size = Convert.ToInt32(intPrecision);
            }
            
            cmmComando.Parameters.Add(parametro);
        }
        /// <summary>
        /// The value is sent in and may be overwritten by the procedure, so read it back from
        /// Parameters after execution.
        /// </summary>
        public static void AddInOutParametro(this SqlCommand cmmComando, string strNombre, SqlDbType dbtTipo, object objValor = null, Int32? intPrecision = null)
        {
            SqlParameter parametro = new SqlParameter{Direction = ParameterDirection.InputOutput,
                                                      ParameterName = strNombre,
                                                      SqlDbType = dbtTipo,
                                                      Value = objValor };
            
            if (intPrecision != null)
            {
                parametro.Size = Convert.ToInt32(intPrecision);
            }
            
            cmmComando.Parameters.Add(parametro);
        }
        /// <summary>
        /// The connection is bound but not opened here; call OpenConnection before
        /// EjecutarNonQuery.
        /// </summary>
        public static SqlCommand CrearComando(this SqlConnection cnnConexion, string strComandoTexto, CommandType cmtTipo)
        {
            return new SqlCommand{CommandText = strComandoTexto,
                                  CommandType = cmtTipo,
                                  Connection = cnnConexion};
        }
    }    
    internal class EjecutarDatasetParams
    {
        public SqlCommand Command { get; set; }
        public string ParametroSalida { get; set; }
        public string ParametroError { get; set; }
    } 
}
