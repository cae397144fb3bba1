/*
 * Loads system records from SQL Server by calling a stored procedure with the four fields of a
 * GpinSistema as parameters, each sent as SQL NULL when it has no value. It then maps every result
 * row by column position into a new GpinSistema added to the returned list. Each call opens and
 * disposes its own connection, and errors reach the caller.
 */
#region Using

using Gartano.GeneracionPin.Datos.DataAccess;
using Gartano.GeneracionPin.Entidades.General;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

#endregion Using

namespace Gartano.GeneracionPin.Datos.General
{
    /// <summary>
    /// Clase GpinSistemasDALC
    /// </summary>
    public class GpinSistemasDALC
    {
        #region Constructores

        /// <summary>
        /// Constructor de la clase GpinSistemasDALC
        /// </summary>
        public GpinSistemasDALC()
        {
        }

        #endregion Constructores

        #region Metodos

        /// <summary>
        /// Metodo que obtiene la lista de sistemas
        /// </summary>
        public List<GpinSistema> ObtenerTodosSistemas(GpinSistema objGpinSistema)
        {
            // Returned as is, so a procedure with no rows gives an empty list rather than null.
            var lstGpinSistema = new List<GpinSistema>();
            try
            {
                using (var db = new SqlConnection(BDConexion.CadenaConexion()))
                {
                    using (SqlCommand objSqlCommand = new SqlCommand("ObtenerPorCampoSistemas", db))
                    {
                        objSqlCommand.CommandType = CommandType.StoredProcedure;
                        objSqlCommand.Connection = db;
                        // objGpinSistema must not be null; all four parameters are always sent,
                        // with null properties as DBNull.Value.
                        if (objGpinSistema.ISistemaId != null)
                        {
                            objSqlCommand.Parameters.Add("@P_ISISTEMAID", SqlDbType.BigInt).Value = objGpinSistema.ISistemaId.Value;
                        }
                        else
                        {
                            objSqlCommand.Parameters.Add("@P_ISISTEMAID", SqlDbType.BigInt).Value = DBNull.Value;
                        }

                        // An empty or blank name is sent as SQL NULL, the same as null.
                        if (!string.IsNullOrWhiteSpace(objGpinSistema.VchNombreSistema))
                        {
                            objSqlCommand.Parameters.Add("@P_VCHNOMBRESISTEMA", SqlDbType.VarChar).Value = objGpinSistema.VchNombreSistema;
                        }
                        else
                        {
                            objSqlCommand.Parameters.Add("@P_VCHNOMBRESISTEMA", SqlDbType.VarChar).Value = DBNull.Value;
                        }

                        if (objGpinSistema.IEstadoSistema != null)
                        {
                            // IEstadoSistema is declared as Int here but read back from column 2
                            // with GetInt64, so that result column must be bigint.
                            objSqlCommand.Parameters.Add("@P_IESTADOSISTEMA", SqlDbType.Int).Value = objGpinSistema.IEstadoSistema.Value;
                        }
                        else
                        {
                            objSqlCommand.Parameters.Add("@P_IESTADOSISTEMA", SqlDbType.Int).Value = DBNull.Value;
                        }

                        if (objGpinSistema.DtFechaCreacion != null)
                        {
                            // The Date type sends only the calendar day of DtFechaCreacion,
                            // without its time.
                            objSqlCommand.Parameters.Add("@P_DTFECHACREACION", SqlDbType.Date).Value = objGpinSistema.DtFechaCreacion.Value;
                        }
                        else
                        {
                            objSqlCommand.Parameters.Add("@P_DTFECHACREACION", SqlDbType.Date).Value = DBNull.Value;
                        }

                        db.Open();
                        using (var reader = objSqlCommand.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                // The id and state are read as long with no narrowing; columns 0
                                // and 2 must be bigint, column 1 text and column 3 a date type, or
                                // the Get call throws InvalidCastException.
                                GpinSistema objGpinSistemaVal = new GpinSistema
                                {
                                    ISistemaId = reader.IsDBNull(0) ? (long?)null : reader.GetInt64(0),
                                    VchNombreSistema = reader.IsDBNull(1) ? null : reader.GetString(1),
                                    IEstadoSistema = reader.IsDBNull(2) ? (long?)null : reader.GetInt64(2),
                                    DtFechaCreacion = reader.IsDBNull(3) ? (DateTime?)null : reader.GetDateTime(3),
                                };
                                lstGpinSistema.Add(objGpinSistemaVal);
                            }
                        }
                    }
                }
            }
            catch (Exception objException)
            {
                // Exceptions from connecting, executing or reading leave here, and the partial
                // list is dropped.
                throw objException;
            }
            return lstGpinSistema;
        }

        #endregion Metodos
    }
}
