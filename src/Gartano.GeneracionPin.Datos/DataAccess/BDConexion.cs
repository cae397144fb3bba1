/*
 * Supplies the static SQL Server plumbing for the data layer. It reads and decrypts the connection
 * string, creates connections, fills a DataSet or runs a non-query, and maps a DataTable onto
 * typed objects. Each mapped cell goes through MapearALista, then MapFromDataTable, then
 * ConvertValueToType. No state is kept between calls.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.SqlClient;
using System.Reflection;
using System.Data;
namespace Gartano.GeneracionPin.Datos.DataAccess
{
    /// <summary>
    ///     Description: Clase que realiza la conexion a la bd
    /// </summary>
    internal class BDConexion
    {
        public static SqlConnection Conexion()
        {
            return new SqlConnection(CadenaConexion());
        }
        /// <summary>
        /// Decrypts the configured entry with Security.UnencryptionString; when the entry is
        /// absent, the key name itself is returned.
        /// </summary>
        public static string CadenaConexion()
        {
            string stringKey = "GeneracionPin_Str";
            ConnectionStringSettings connectionSettings = ConfigurationManager.ConnectionStrings[stringKey];

            if (connectionSettings != null)
            {
                stringKey = Security.UnencryptionString(connectionSettings.ConnectionString);
            }

            return stringKey;
        }
        /// <summary>
        /// Fill opens the command's connection if it is closed and closes it afterwards, so no
        /// OpenConnection call is needed first.
        /// </summary>
        public static DataSet EjecutarDataSet(SqlCommand cmdComando)
        {
            DataSet dstResultado = new DataSet();
            SqlDataAdapter adpAdaptador = new SqlDataAdapter(cmdComando);
            adpAdaptador.Fill(dstResultado);
            return dstResultado;
        }
        public static void EjecutarNonQuery(SqlCommand cmdComando)
        {
            cmdComando.ExecuteNonQuery();
        }
        public static void OpenConnection(SqlConnection cnnConnection)
        {
            cnnConnection.Open();
        }
        public static List<T> MapearALista<T>(DataTable dtTabla)
        {
            return MapFromDataTable<T>(dtTabla);
        }
        /// <summary>
        /// Creates one T per row through Activator, so T needs a public parameterless constructor.
        /// Each cell is copied into the public property whose name matches the column name
        /// case-sensitively, and columns with no such property are skipped. Returns null, not an
        /// empty list, when there are no rows.
        /// </summary>
        private static List<T> MapFromDataTable<T>(DataTable dtData)
        {
            List<T> lstResultadosMapeados = new List<T>();

            // The using block disposes the caller's table when mapping ends.
            using (DataTable dtRows = dtData)
            {
                foreach (DataRow drRow in dtRows.Rows)
                {
                    T Objeto = (T)Activator.CreateInstance(typeof(T));

                    foreach (DataColumn dcColumn in dtRows.Columns)
                    {
                        string strColumnName = dcColumn.ColumnName;
                        PropertyInfo objPropiedad = typeof(T).GetProperty(strColumnName);

                        if (objPropiedad != null)
                        {
                            object valorConvertido = ConvertValueToType(drRow[dcColumn], objPropiedad.PropertyType);
                            objPropiedad.SetValue(Objeto, valorConvertido);
                        }
                    }

                    lstResultadosMapeados.Add(Objeto);
                }
            }

            return lstResultadosMapeados.Count > 0 ? lstResultadosMapeados : null;
        }
        private static object ConvertValueToType(object value, Type targetType)
        {
            if (value == DBNull.Value || value == null)
            {
                return null;
            }

            var valueType = value.GetType();

            // Si el tipo del valor es exactamente el mismo, no hacemos nada
            if (targetType == valueType || targetType.IsAssignableFrom(valueType))
            {
                return value;
            }

            // Si es un tipo nullable, le quitamos el Nullable
            var underlyingType = targetType;
            // Example: an Int32 cell of 5 for a long? property is not assignable, unwraps to
            // Int64, is still not assignable, and ChangeType below yields 5L.
            if (underlyingType.IsGenericType && underlyingType.GetGenericTypeDefinition() == typeof(Nullable<>))
            {
                underlyingType = Nullable.GetUnderlyingType(targetType);
                if (underlyingType == valueType || underlyingType.IsAssignableFrom(valueType))
                {
                    return value;
                }
            }

            // Aquí forzamos la conversión, con manejo de genéricos
            try
            {
                // For non-nullable targets underlyingType is still targetType; if the
                // invariant-culture retry also fails, its exception reaches the caller.
                return Convert.ChangeType(value, underlyingType);
            }
            catch
            {
                // En caso de conversión segura (en casos de que suceda eso)
                return Convert.ChangeType(value, underlyingType, System.Globalization.CultureInfo.InvariantCulture);
            }
        }
    }
}
