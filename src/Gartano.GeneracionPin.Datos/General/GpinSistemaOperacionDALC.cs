/*
 * Reads the PIN configuration for each system and operation, plus the per-property rules, from SQL
 * Server through two stored procedures. Both methods follow the same path. They open a fresh
 * connection from the shared connection-string helper and bind every field of the supplied entity
 * as a stored-procedure parameter, sending missing values as SQL NULL. They then read each result
 * row by column position into a new entity and append it to a list. No state is kept between
 * calls, since each call creates and disposes its own connection, command and reader, and any
 * database or mapping failure reaches the caller without a partial list.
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
    /// Clase GpinSistemaOperacionDALC
    /// </summary>
    public class GpinSistemaOperacionDALC
    {
        #region Constructores

        /// <summary>
        /// Contructor de la clase GpinSistemaOperacionDALC
        /// </summary>
        public GpinSistemaOperacionDALC()
        {
        }

        #endregion Constructores

        /// <summary>
        /// ObtenerConfiguracionSistemaxOperacion
        /// </summary>
        public List<GpinSistemaOperacion> ObtenerConfiguracionSistemaxOperacion(GpinSistemaOperacion objGpinSistemaOperacion)
        {
            // Created before the try so that a procedure returning no rows yields an empty list,
            // never null.
            var lstGpinSistemaxOperacion = new List<GpinSistemaOperacion>();
            try
            {
                // A new connection for each call; the nested using blocks dispose reader, command
                // and connection in reverse order, also when an exception leaves the method.
                using (var db = new SqlConnection(BDConexion.CadenaConexion()))
                {
                    // The procedure receives every field of the entity as a named parameter, so
                    // the parameter names added below must match the names the procedure declares.
                    using (SqlCommand objSqlCommand = new SqlCommand("SistemaOperacion_ObtenerTodos", db))
                    {
                        // Makes SqlClient call the named procedure and pass the parameters below
                        // as its arguments instead of running the text as a plain batch.
                        objSqlCommand.CommandType = CommandType.StoredProcedure;
                        objSqlCommand.Connection = db;
                        // The argument must not be null, because this first property read would
                        // throw a NullReferenceException, which the catch passes on. Each
                        // following if/else adds exactly one parameter whether or not the property
                        // has a value, so the procedure receives all twenty-one parameters on
                        // every call, with a null property sent as DBNull.Value, that is SQL NULL.
                        if (objGpinSistemaOperacion.ISistemaOperacionId != null)
                        {
                            // Bound as BigInt, the same type the reader expects back for column 0.
                            objSqlCommand.Parameters.Add("@P_ISISTEMAOPERACIONID", SqlDbType.BigInt).Value = objGpinSistemaOperacion.ISistemaOperacionId.Value;
                        }
                        else
                        {
                            objSqlCommand.Parameters.Add("@P_ISISTEMAOPERACIONID", SqlDbType.BigInt).Value = DBNull.Value;
                        }

                        if (objGpinSistemaOperacion.ISistemaId != null)
                        {
                            objSqlCommand.Parameters.Add("@P_ISISTEMAID", SqlDbType.BigInt).Value = objGpinSistemaOperacion.ISistemaId.Value;
                        }
                        else
                        {
                            objSqlCommand.Parameters.Add("@P_ISISTEMAID", SqlDbType.BigInt).Value = DBNull.Value;
                        }

                        if (objGpinSistemaOperacion.IOperacionId != null)
                        {
                            objSqlCommand.Parameters.Add("@P_IOPERACIONID", SqlDbType.BigInt).Value = objGpinSistemaOperacion.IOperacionId.Value;
                        }
                        else
                        {
                            objSqlCommand.Parameters.Add("@P_IOPERACIONID", SqlDbType.BigInt).Value = DBNull.Value;
                        }

                        // EsPinNumerico is bound as BigInt like the numeric fields around it, so
                        // it carries a number rather than a bit value.
                        if (objGpinSistemaOperacion.EsPinNumerico != null)
                        {
                            objSqlCommand.Parameters.Add("@P_ESPINNUMERICO", SqlDbType.BigInt).Value = objGpinSistemaOperacion.EsPinNumerico.Value;
                        }
                        else
                        {
                            objSqlCommand.Parameters.Add("@P_ESPINNUMERICO", SqlDbType.BigInt).Value = DBNull.Value;
                        }

                        if (objGpinSistemaOperacion.INumeroIntentosExpiracion != null)
                        {
                            objSqlCommand.Parameters.Add("@P_INUMEROINTENTOSEXPIRACION", SqlDbType.BigInt).Value = objGpinSistemaOperacion.INumeroIntentosExpiracion.Value;
                        }
                        else
                        {
                            objSqlCommand.Parameters.Add("@P_INUMEROINTENTOSEXPIRACION", SqlDbType.BigInt).Value = DBNull.Value;
                        }

                        if (objGpinSistemaOperacion.ITiempoMinutosExpiracion != null)
                        {
                            objSqlCommand.Parameters.Add("@P_ITIEMPOMINUTOSEXPIRACION", SqlDbType.BigInt).Value = objGpinSistemaOperacion.ITiempoMinutosExpiracion.Value;
                        }
                        else
                        {
                            objSqlCommand.Parameters.Add("@P_ITIEMPOMINUTOSEXPIRACION", SqlDbType.BigInt).Value = DBNull.Value;
                        }

                        if (objGpinSistemaOperacion.IEstadoSistemaOperacion != null)
                        {
                            objSqlCommand.Parameters.Add("@P_IESTADOSISTEMAOPERACION", SqlDbType.BigInt).Value = objGpinSistemaOperacion.IEstadoSistemaOperacion.Value;
                        }
                        else
                        {
                            objSqlCommand.Parameters.Add("@P_IESTADOSISTEMAOPERACION", SqlDbType.BigInt).Value = DBNull.Value;
                        }

                        if (objGpinSistemaOperacion.DtFechaCreacion != null)
                        {
                            // SqlDbType.Date carries only the calendar day, so any time of day in
                            // DtFechaCreacion is not part of the value sent; on the way back,
                            // column 7 is read as a full DateTime.
                            objSqlCommand.Parameters.Add("@P_DTFECHACREACION", SqlDbType.Date).Value = objGpinSistemaOperacion.DtFechaCreacion.Value;
                        }
                        else
                        {
                            objSqlCommand.Parameters.Add("@P_DTFECHACREACION", SqlDbType.Date).Value = DBNull.Value;
                        }

                        if (objGpinSistemaOperacion.ILongitudPin != null)
                        {
                            objSqlCommand.Parameters.Add("@P_ILONGITUDPIN", SqlDbType.BigInt).Value = objGpinSistemaOperacion.ILongitudPin.Value;
                        }
                        else
                        {
                            objSqlCommand.Parameters.Add("@P_ILONGITUDPIN", SqlDbType.BigInt).Value = DBNull.Value;
                        }

                        if (objGpinSistemaOperacion.ICantidadMaxima != null)
                        {
                            objSqlCommand.Parameters.Add("@P_ICANTIDADMAXIMA", SqlDbType.BigInt).Value = objGpinSistemaOperacion.ICantidadMaxima.Value;
                        }
                        else
                        {
                            objSqlCommand.Parameters.Add("@P_ICANTIDADMAXIMA", SqlDbType.BigInt).Value = DBNull.Value;
                        }

                        if (objGpinSistemaOperacion.IRangoGeneracion != null)
                        {
                            objSqlCommand.Parameters.Add("@P_IRANGOGENERACION", SqlDbType.BigInt).Value = objGpinSistemaOperacion.IRangoGeneracion.Value;
                        }
                        else
                        {
                            objSqlCommand.Parameters.Add("@P_IRANGOGENERACION", SqlDbType.BigInt).Value = DBNull.Value;
                        }

                        if (objGpinSistemaOperacion.IRangoGeneracionValor != null)
                        {
                            objSqlCommand.Parameters.Add("@P_IRANGOGENERACIONVALOR", SqlDbType.BigInt).Value = objGpinSistemaOperacion.IRangoGeneracionValor.Value;
                        }
                        else
                        {
                            objSqlCommand.Parameters.Add("@P_IRANGOGENERACIONVALOR", SqlDbType.BigInt).Value = DBNull.Value;
                        }

                        if (objGpinSistemaOperacion.IRangoBloqueo != null)
                        {
                            objSqlCommand.Parameters.Add("@P_IRANGOBLOQUEO", SqlDbType.BigInt).Value = objGpinSistemaOperacion.IRangoBloqueo.Value;
                        }
                        else
                        {
                            objSqlCommand.Parameters.Add("@P_IRANGOBLOQUEO", SqlDbType.BigInt).Value = DBNull.Value;
                        }
                        if (objGpinSistemaOperacion.IRangoBloqueoValor != null)
                        {
                            objSqlCommand.Parameters.Add("@P_IRANGOBLOQUEOVALOR", SqlDbType.BigInt).Value = objGpinSistemaOperacion.IRangoBloqueoValor.Value;
                        }
                        else
                        {
                            objSqlCommand.Parameters.Add("@P_IRANGOBLOQUEOVALOR", SqlDbType.BigInt).Value = DBNull.Value;
                        }

                        if (objGpinSistemaOperacion.INotificacion != null)
                        {
                            objSqlCommand.Parameters.Add("@P_INOTIFICACION", SqlDbType.BigInt).Value = objGpinSistemaOperacion.INotificacion.Value;
                        }
                        else
                        {
                            objSqlCommand.Parameters.Add("@P_INOTIFICACION", SqlDbType.BigInt).Value = DBNull.Value;
                        }

                        if (objGpinSistemaOperacion.IIdTipoGeneracion != null)
                        {
                            objSqlCommand.Parameters.Add("@P_IIDTIPOGENERACION", SqlDbType.BigInt).Value = objGpinSistemaOperacion.IIdTipoGeneracion.Value;
                        }
                        else
                        {
                            objSqlCommand.Parameters.Add("@P_IIDTIPOGENERACION", SqlDbType.BigInt).Value = DBNull.Value;
                        }

                        // Text fields use IsNullOrWhiteSpace, so an empty or all-blank string is
                        // sent as SQL NULL just like null; for example "   " and null give the
                        // same parameter value. The VarChar parameters have no explicit size, so
                        // SqlClient sizes each one from its value.
                        if (!string.IsNullOrWhiteSpace(objGpinSistemaOperacion.VCHCommunicationType))
                        {
                            objSqlCommand.Parameters.Add("@P_VCHCOMMUNICATIONTYPE", SqlDbType.VarChar).Value = objGpinSistemaOperacion.VCHCommunicationType;
                        }
                        else
                        {
                            objSqlCommand.Parameters.Add("@P_VCHCOMMUNICATIONTYPE", SqlDbType.VarChar).Value = DBNull.Value;
                        }

                        if (objGpinSistemaOperacion.IRstaConsecutivo != null)
                        {
                            // Unlike the other blocks, this passes the nullable itself instead of
                            // .Value; because it is known to be non-null here, boxing yields the
                            // plain integer, so the value sent is the same.
                            objSqlCommand.Parameters.Add("@P_IRSTACONSECUTIVO", SqlDbType.BigInt).Value = objGpinSistemaOperacion.IRstaConsecutivo;
                        }
                        else
                        {
                            objSqlCommand.Parameters.Add("@P_IRSTACONSECUTIVO", SqlDbType.BigInt).Value = DBNull.Value;
                        }

                        if (!string.IsNullOrWhiteSpace(objGpinSistemaOperacion.VPlantillaSms))
                        {
                            objSqlCommand.Parameters.Add("@P_VPLANTILLASMS", SqlDbType.VarChar).Value = objGpinSistemaOperacion.VPlantillaSms;
                        }
                        else
                        {
                            objSqlCommand.Parameters.Add("@P_VPLANTILLASMS", SqlDbType.VarChar).Value = DBNull.Value;
                        }

                        if (!string.IsNullOrWhiteSpace(objGpinSistemaOperacion.VPlantillaSmtp))
                        {
                            objSqlCommand.Parameters.Add("@P_VPLANTILLASMTP", SqlDbType.VarChar).Value = objGpinSistemaOperacion.VPlantillaSmtp;
                        }
                        else
                        {
                            objSqlCommand.Parameters.Add("@P_VPLANTILLASMTP", SqlDbType.VarChar).Value = DBNull.Value;
                        }

                        if (!string.IsNullOrWhiteSpace(objGpinSistemaOperacion.VSubject))
                        {
                            objSqlCommand.Parameters.Add("@P_VSUBJECT", SqlDbType.VarChar).Value = objGpinSistemaOperacion.VSubject;
                        }
                        else
                        {
                            objSqlCommand.Parameters.Add("@P_VSUBJECT", SqlDbType.VarChar).Value = DBNull.Value;
                        }
                        // The connection is opened only after all parameters are bound, so it
                        // stays open just for execution and reading.
                        db.Open();
                        // Results are read by ordinal, so the procedure's column order is a
                        // contract. Columns 0 to 20 must follow the order of the initializer
                        // below, integer columns must be bigint for GetInt64, columns 16 and 18 to
                        // 20 must be text, and column 7 must be a date type; any other type throws
                        // InvalidCastException.
                        using (var reader = objSqlCommand.ExecuteReader())
                        {
                            // One entity is built per row. Each column is checked with IsDBNull
                            // first because the typed Get methods throw on SQL NULL. Integer
                            // values are narrowed from long with an (int) cast, so stored values
                            // must fit in int: in the default unchecked context the cast keeps
                            // only the low 32 bits, and 4294967297 would read as 1.
                            while (reader.Read())
                            { GpinSistemaOperacion objGpinSistemaxOperacion = new GpinSistemaOperacion
                                {
                                    ISistemaOperacionId = reader.IsDBNull(0) ? (int?)null : (int)reader.GetInt64(0),
                                    ISistemaId = reader.IsDBNull(1) ? (int?)null : (int)reader.GetInt64(1),
                                    IOperacionId = reader.IsDBNull(2) ? (int?)null : (int)reader.GetInt64(2),
                                    EsPinNumerico = reader.IsDBNull(3) ? (int?)null : (int)reader.GetInt64(3),
                                    INumeroIntentosExpiracion = reader.IsDBNull(4) ? (int?)null : (int)reader.GetInt64(4),
                                    ITiempoMinutosExpiracion = reader.IsDBNull(5) ? (int?)null : (int)reader.GetInt64(5),
                                    IEstadoSistemaOperacion = reader.IsDBNull(6) ? (int?)null : (int)reader.GetInt64(6),
                                    DtFechaCreacion = reader.IsDBNull(7) ? (DateTime?)null : reader.GetDateTime(7),
                                    ILongitudPin = reader.IsDBNull(8) ? (int?)null : (int)reader.GetInt64(8),
                                    ICantidadMaxima = reader.IsDBNull(9) ? (int?)null : (int)reader.GetInt64(9),
                                    IRangoGeneracion = reader.IsDBNull(10) ? (int?)null : (int)reader.GetInt64(10),
                                    IRangoGeneracionValor = reader.IsDBNull(11) ? (int?)null : (int)reader.GetInt64(11),
                                    IRangoBloqueo = reader.IsDBNull(12) ? (int?)null : (int)reader.GetInt64(12),
                                    IRangoBloqueoValor = reader.IsDBNull(13) ? (int?)null : (int)reader.GetInt64(13),
                                    INotificacion = reader.IsDBNull(14) ? (int?)null : (int)reader.GetInt64(14),
                                    IIdTipoGeneracion = reader.IsDBNull(15) ? (int?)null : (int)reader.GetInt64(15),
                                    VCHCommunicationType = reader.IsDBNull(16) ? null : reader.GetString(16),
                                    IRstaConsecutivo = reader.IsDBNull(17) ? (int?)null : (int)reader.GetInt64(17),
                                    VPlantillaSms = reader.IsDBNull(18) ? null : reader.GetString(18),
                                    VPlantillaSmtp = reader.IsDBNull(19) ? null : reader.GetString(19),
                                    VSubject = reader.IsDBNull(20) ? null : reader.GetString(20)
                                };
                                // Rows are appended in the order the reader returns them; no
                                // sorting or de-duplication happens here.
                                lstGpinSistemaxOperacion.Add(objGpinSistemaxOperacion);
                            }
                        }
                    }
                }
            }
            catch (Exception objException)
            {
                // Any exception from connecting, executing or mapping leaves the method here, and
                // the list built so far is dropped.
                throw objException;
            }
            // Reached only when every row was read without error.
            return lstGpinSistemaxOperacion;
        }

        /// <summary>
        /// ObtenerConfiguracionSistemaxOperacionPropiedad
        /// </summary>
        public List<Propiedad> ObtenerConfiguracionSistemaxOperacionPropiedad(Propiedad objPropiedad)
        {
            // Same pattern as the method above, for the property rules of a system operation; an
            // empty list comes back when the procedure returns no rows.
            var lstSistemaOperacionPropiedad = new List<Propiedad>();
            try
            {
                using (var db = new SqlConnection(BDConexion.CadenaConexion()))
                {
                    // Each call gets its own command on the connection opened below, disposed
                    // before the connection.
                    using (SqlCommand objSqlCommand = new SqlCommand("SistOperacionProp_ObtenerTodos", db))
                    {
                        objSqlCommand.CommandType = CommandType.StoredProcedure;
                        objSqlCommand.Connection = db;

                        // The Propiedad argument must not be null; all five parameters are always
                        // sent, with null values as SQL NULL.
                        if (objPropiedad.IdSistemaOperacion != null)
                        {
                            objSqlCommand.Parameters.Add("@P_ISISTEMAOPERACIONID", SqlDbType.BigInt).Value = objPropiedad.IdSistemaOperacion.Value;
                        }
                        else
                        {
                            objSqlCommand.Parameters.Add("@P_ISISTEMAOPERACIONID", SqlDbType.BigInt).Value = DBNull.Value;
                        }

                        if (objPropiedad.IdPropiedad != null)
                        {
                            objSqlCommand.Parameters.Add("@P_IIDPROPIEDAD", SqlDbType.BigInt).Value = objPropiedad.IdPropiedad.Value;
                        }
                        else
                        {
                            objSqlCommand.Parameters.Add("@P_IIDPROPIEDAD", SqlDbType.BigInt).Value = DBNull.Value;
                        }

                        // Requerido is bound as BigInt, while Notificacion below uses SmallInt;
                        // the read side mirrors this with GetInt64 for column 3 and GetInt16 for
                        // column 5.
                        if (objPropiedad.Requerido != null)
                        {
                            objSqlCommand.Parameters.Add("@P_IREQUERIDO", SqlDbType.BigInt).Value = objPropiedad.Requerido.Value;
                        }
                        else
                        {
                            objSqlCommand.Parameters.Add("@P_IREQUERIDO", SqlDbType.BigInt).Value = DBNull.Value;
                        }

                        // This check uses IsNullOrEmpty, not IsNullOrWhiteSpace as elsewhere in
                        // this file: an empty string becomes SQL NULL, but a blank string such as
                        // "  " is sent as it is.
                        if (!string.IsNullOrEmpty(objPropiedad.ReglaValidacion))
                        {
                            objSqlCommand.Parameters.Add("@P_VCHREGLAVALIDACION", SqlDbType.VarChar).Value = objPropiedad.ReglaValidacion;
                        }
                        else
                        {
                            objSqlCommand.Parameters.Add("@P_VCHREGLAVALIDACION", SqlDbType.VarChar).Value = DBNull.Value;
                        }

                        if (objPropiedad.Notificacion != null)
                        {
                            objSqlCommand.Parameters.Add("@P_INOTIFICACION", SqlDbType.SmallInt).Value = objPropiedad.Notificacion.Value;
                        }
                        else
                        {
                            objSqlCommand.Parameters.Add("@P_INOTIFICACION", SqlDbType.SmallInt).Value = DBNull.Value;
                        }

                        // Opened only once all five parameters are bound.
                        db.Open();
                        using (var reader = objSqlCommand.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                // Mapping starts at column 1, so column 0 of each row is skipped,
                                // and columns 1 to 5 fill the five properties in the same order as
                                // the parameters. Column 5 must be smallint for GetInt16 and is
                                // widened to int with no range loss, while the bigint columns 1 to
                                // 3 are narrowed with an (int) cast.
                                Propiedad objPropiedadVal = new Propiedad
                                {
                                    IdSistemaOperacion = reader.IsDBNull(1) ? (int?)null : (int)reader.GetInt64(1),
                                    IdPropiedad = reader.IsDBNull(2) ? (int?)null : (int)reader.GetInt64(2),
                                    Requerido = reader.IsDBNull(3) ? (int?)null : (int)reader.GetInt64(3),
                                    ReglaValidacion = reader.IsDBNull(4) ? null : reader.GetString(4),
                                    Notificacion = reader.IsDBNull(5) ? (int?)null : (int)reader.GetInt16(5)
                                };
                                // Rows keep the order in which the reader returns them.
                                lstSistemaOperacionPropiedad.Add(objPropiedadVal);
                            }
                        }
                    }
                }
            }
            catch (Exception objException)
            {
                // Failures propagate to the caller, and the list built so far is discarded.
                throw objException;
            }
            // Reached only after all rows were read; no rows gives an empty list.
            return lstSistemaOperacionPropiedad;
        }

    }
}
