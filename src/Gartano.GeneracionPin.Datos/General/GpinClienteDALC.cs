/*
 * Stores and reads client PIN records and each client's PIN-generation start date in SQL Server,
 * always through stored procedures. Each public method opens its own SqlConnection from
 * BDConexion.CadenaConexion(), builds a StoredProcedure command, and maps entity properties to
 * parameters, turning absent optional values into DBNull or 0. It runs the command and maps the
 * scalar, output parameter, reader rows or DataSet rows back into a return value. The class has no
 * fields, so calls share nothing but the database. Any failure is rethrown as an Exception whose
 * message starts with "CapaDatos::" and names the failing method.
 */
#region Librerías

using Gartano.GeneracionPin.Datos.DataAccess;
using Gartano.GeneracionPin.Entidades.General;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Reflection;

#endregion Librerías

namespace Gartano.GeneracionPin.Datos.General
{
    /// <summary>
    /// Stateless gateway: every method builds, uses and disposes its own connection and command, so
    /// one instance can serve any number of sequential calls.
    /// </summary>
    public class GpinClienteDALC
    {
        /// <summary>
        /// Nothing to initialise, because the connection string is fetched again on every call.
        /// </summary>
        public GpinClienteDALC()
        {
        }

        #region Insert

        /// <summary>
        /// Ingresar Reporte
        /// </summary>
        /// <param name="cliente"></param>
        /// <returns></returns>
        public long IngresarReporte(GpinClientePin cliente)
        {
            // The method handle is taken before the try so the catch block can put the method name
            // into the wrapped error message.
            MethodBase metodoActual = (new StackFrame()).GetMethod();
            // The caller never sees the initial 0: either the output value replaces it or the
            // exception below escapes.
            long lngClientePinId = 0;
            try
            {
                // The using blocks dispose the command and the connection even when execution
                // throws.
                using (var connection = new SqlConnection(BDConexion.CadenaConexion()))
                {
                    using (var command = new SqlCommand("GPIN_CLIENTEPIN_Insertar", connection))
                    {
                        // With StoredProcedure, the command text is a procedure name and each
                        // parameter is matched by its name, so these names must match the
                        // procedure's declaration exactly.
                        command.CommandType = CommandType.StoredProcedure;
                        command.Parameters.AddWithValue("P_ICLIENTEID", cliente.ClienteId);
                        command.Parameters.AddWithValue("P_ISISTEMAID", cliente.SistemaId);
                        command.Parameters.AddWithValue("P_IOPERACIONID", cliente.OperacionId);
                        // A missing IMEI is sent as SQL NULL through DBNull.Value. A plain C# null
                        // in AddWithValue would leave the parameter without a value.
                        if (cliente.Imei.HasValue)
                        {
                            command.Parameters.AddWithValue("P_IMEI", cliente.Imei.Value);
                        }
                        else
                        {
                            command.Parameters.AddWithValue("P_IMEI", DBNull.Value);
                        }

                        // These three values are passed as they are, with no null-to-DBNull
                        // mapping, unlike the optional fields around them.
                        command.Parameters.AddWithValue("P_IMEDIOENVIOID", cliente.MedioEnvioId);
                        command.Parameters.AddWithValue("P_VCHMEDIOENVIO", cliente.vchDatoMedioEnvio);
                        command.Parameters.AddWithValue("P_VCHPIN", cliente.Pin);
                        // Unlike IMEI, a missing attempt count is stored as 0, not NULL. For
                        // example, NumeroIntentos = null writes P_INUMEROINTENTOS = 0.
                        if (cliente.NumeroIntentos.HasValue)
                        {
                            command.Parameters.AddWithValue("P_INUMEROINTENTOS", cliente.NumeroIntentos.Value);
                        }
                        else
                        {
                            command.Parameters.AddWithValue("P_INUMEROINTENTOS", 0);
                        }

                        // Same rule: a null expiration attempt count becomes 0.
                        if (cliente.NumeroIntentosExpiracion.HasValue)
                        {
                            command.Parameters.AddWithValue("P_INUMEROINTENTOSEXPIRACION", cliente.NumeroIntentosExpiracion.Value);
                        }
                        else
                        {
                            command.Parameters.AddWithValue("P_INUMEROINTENTOSEXPIRACION", 0);
                        }
                        // A null expiration time becomes 0 minutes, not NULL.
                        if (cliente.TiempoMinutosExpiracion.HasValue)
                        {
                            command.Parameters.AddWithValue("P_ITIEMPOMINUTOSEXPIRACION", cliente.TiempoMinutosExpiracion.Value);
                        }
                        else
                        {
                            command.Parameters.AddWithValue("P_ITIEMPOMINUTOSEXPIRACION", 0);
                        }

                        // The creation time comes from this machine's local clock at the moment of
                        // insert. Any FechadeCreación set on cliente is ignored.
                        command.Parameters.AddWithValue("P_DTFECHACREACION", System.DateTime.Now);
                        // The state is fixed here, so any EstadoPin value on cliente has no effect
                        // on the insert.
                        command.Parameters.AddWithValue("P_IESTADOPINID", 1);//1 = PIN GENERADO
                        // An empty or whitespace-only user name counts as absent and is stored as
                        // NULL.
                        if (!string.IsNullOrWhiteSpace(cliente.vchUsuario))
                            command.Parameters.AddWithValue("P_VCHUSUARIO", cliente.vchUsuario);
                        else
                            command.Parameters.AddWithValue("P_VCHUSUARIO", DBNull.Value);


                        // The output parameter must be added before ExecuteNonQuery so the
                        // procedure has somewhere to write the new row id.
                        SqlParameter param = new SqlParameter("P_ICLIENTEPINID", SqlDbType.BigInt);
                        param.Direction = ParameterDirection.Output;
                        command.Parameters.Add(param);
                        // The connection is opened only after every parameter is built, so it
                        // stays open just for the execution.
                        connection.Open();
                        command.ExecuteNonQuery();

                        // Output parameter values can be read only after execution. If the
                        // procedure leaves it NULL, Convert.ToInt64 on DBNull throws and the catch
                        // below wraps that error.
                        lngClientePinId = Convert.ToInt64(command.Parameters["P_ICLIENTEPINID"].Value);

                    }
                }
            }
            catch (Exception ex)
            {
                // The original exception is kept as InnerException. The message joins the method
                // name and the inner message with a period.
                throw new Exception("CapaDatos:: Error presentado en el método: " + metodoActual.Name + "." + ex.Message, ex);
            }
            return lngClientePinId;
        }

        /// <summary>
        /// Ingresar propiedades Cliente Pin
        /// </summary>
        /// <param name="objCliente"></param>
        /// <param name="lngIdClientePin"></param>
        public void IngresarReportePropiedades(GpinClientePin objCliente, long lngIdClientePin)
        {
            MethodBase metodoActual = (new StackFrame()).GetMethod();
            try
            {
                // A single connection object is reused for every property in the list.
                using (var objConnection = new SqlConnection(BDConexion.CadenaConexion()))
                {
                    // An empty list runs no command. A null list throws NullReferenceException,
                    // which arrives wrapped. Execution stops at the first failing property, and
                    // the loop wraps no transaction of its own.
                    objCliente.ListadoPropiedades.ForEach(objPropiedad =>
                    {
                        // Each property gets a fresh command, which is disposed before the next
                        // item.
                        using (var objCommand = new SqlCommand("GPIN_CLIENTE_PIN_PROP_Insertar", objConnection))
                        {
                            objCommand.CommandType = CommandType.StoredProcedure;
                            objCommand.Parameters.AddWithValue("P_ICLIENTEPINID", lngIdClientePin);
                            objCommand.Parameters.AddWithValue("P_IIDPROPIEDADES", objPropiedad.IdPropiedad);
                            objCommand.Parameters.AddWithValue("P_VCHVALOR", objPropiedad.Valor);

                            // Open is called once per item, and Open on an already open
                            // SqlConnection throws. The close below is what lets the next
                            // iteration open again. Three properties mean three open, execute and
                            // close cycles.
                            objConnection.Open();
                            objCommand.ExecuteNonQuery();

                            if (objConnection.State != ConnectionState.Closed)
                            {
                                objConnection.Close();
                            }
                        }
                    });
                }
            }
            catch (Exception ex)
            {
                throw new Exception("CapaDatos:: Error presentado en el método: " + metodoActual.Name + "." + ex.Message, ex);
            }
        }

        #endregion Insert

        #region Update

        /// <summary>
        /// Valida si el pin existe en GPIN_CLIENTE_PIN
        /// </summary>
        /// <param name="strClienteId"></param>
        /// <param name="strPin"></param>
        /// <returns></returns>
        public int ValidarPinGenerado(string strClienteId, string strPin)
        {
            MethodBase metodoActual = (new StackFrame()).GetMethod();
            int intIdPin;
            try
            {
                using (var objConnection = new SqlConnection(BDConexion.CadenaConexion()))
                {
                    using (var objCommand = new SqlCommand("GPIN_CLIENTEPIN_validarUsuario", objConnection))
                    {
                        objCommand.CommandType = CommandType.StoredProcedure;
                        // The client ID travels as a string here, exactly as the caller supplies
                        // it.
                        objCommand.Parameters.AddWithValue("P_ICLIENTEID", strClienteId);
                        objCommand.Parameters.AddWithValue("P_VCHPIN", strPin);
                        objCommand.Parameters.Add("p_RECORDSET", SqlDbType.Int).Direction = ParameterDirection.Output;

                        objConnection.Open();
                        // ExecuteScalar returns the first column of the first row. With no rows it
                        // returns null, and Convert.ToInt32(null) yields 0. A DBNull value in that
                        // cell throws instead.
                        intIdPin = Convert.ToInt32(objCommand.ExecuteScalar());
                    }

                    // The explicit close runs before the using block disposes the connection, and
                    // only on the success path.
                    if (objConnection.State != ConnectionState.Closed)
                    {
                        objConnection.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("CapaDatos:: Error presentado en el método: " + metodoActual.Name + "." + ex.Message, ex);
            }
            return intIdPin;
        }

        /// <summary>
        /// Suma el número de intentos
        /// </summary>
        /// <param name="objValidarClientePin"></param>
        public void SumarIntento(GpinClienteValidarPin objValidarClientePin)
        {
            MethodBase metodoActual = (new StackFrame()).GetMethod();
            try
            {
                using (var objConnection = new SqlConnection(BDConexion.CadenaConexion()))
                {
                    using (var objCommand = new SqlCommand("GPIN_CLIENTEPIN_sumarIntento", objConnection))
                    {
                        objCommand.CommandType = CommandType.StoredProcedure;
                        objCommand.Parameters.AddWithValue("P_ICLIENTEID", objValidarClientePin.ClienteId);
                        // .Value on SistemaId and OperacionId throws InvalidOperationException
                        // when either is null, so both must be set before calling. The same holds
                        // for the three methods below.
                        objCommand.Parameters.AddWithValue("P_ISISTEMAID", objValidarClientePin.SistemaId.Value);
                        objCommand.Parameters.AddWithValue("P_IOPERACIONID", objValidarClientePin.OperacionId.Value);

                        if (objValidarClientePin.Imei.HasValue)
                        {
                            // This procedure's IMEI parameter is bound as "IMEI", without the P_
                            // prefix used elsewhere. The name has to match this procedure's own
                            // declaration.
                            objCommand.Parameters.AddWithValue("IMEI", objValidarClientePin.Imei.Value);
                        }
                        else
                        {
                            objCommand.Parameters.AddWithValue("IMEI", DBNull.Value);
                        }

                        // Blank or whitespace user names become NULL, as in IngresarReporte.
                        if (!string.IsNullOrWhiteSpace(objValidarClientePin.vchUsuario))
                            objCommand.Parameters.AddWithValue("P_VCHUSUARIO", objValidarClientePin.vchUsuario);
                        else
                            objCommand.Parameters.AddWithValue("P_VCHUSUARIO", DBNull.Value);

                        objConnection.Open();
                        objCommand.ExecuteNonQuery();
                    }

                    if (objConnection.State != ConnectionState.Closed)
                    {
                        objConnection.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("CapaDatos:: Error presentado en el método: " + metodoActual.Name + "." + ex.Message, ex);
            }
        }

        /// <summary>
        /// Runs GPIN_CLIENTE_ExistenciaPin for a client, system, operation and optional IMEI. It
        /// returns the first cell of the result as an int, or 0 when there are no rows; the caller
        /// interprets the number.
        /// </summary>
        public int ValidarExistenciaPinCliente(GpinClienteValidarPin objValidarClientePin)
        {
            MethodBase metodoActual = (new StackFrame()).GetMethod();
            int intContadorExistencia;
            try
            {
                using (var objConnection = new SqlConnection(BDConexion.CadenaConexion()))
                {
                    using (var objCommand = new SqlCommand("GPIN_CLIENTE_ExistenciaPin", objConnection))
                    {
                        objCommand.CommandType = CommandType.StoredProcedure;
                        // Unlike SumarIntento, this procedure gets no user parameter, only the
                        // four identifying values.
                        objCommand.Parameters.AddWithValue("P_ICLIENTEID", objValidarClientePin.ClienteId);
                        objCommand.Parameters.AddWithValue("P_ISISTEMAID", objValidarClientePin.SistemaId.Value);
                        objCommand.Parameters.AddWithValue("P_IOPERACIONID", objValidarClientePin.OperacionId.Value);

                        if (objValidarClientePin.Imei.HasValue)
                        {
                            objCommand.Parameters.AddWithValue("P_IMEI", objValidarClientePin.Imei.Value);
                        }
                        else
                        {
                            objCommand.Parameters.AddWithValue("P_IMEI", DBNull.Value);
                        }

                        objConnection.Open();
                        // The null-to-0 behaviour of Convert.ToInt32 applies here too, so "no
                        // rows" and a stored 0 look the same to the caller.
                        intContadorExistencia = Convert.ToInt32(objCommand.ExecuteScalar());
                    }

                    if (objConnection.State != ConnectionState.Closed)
                    {
                        objConnection.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("CapaDatos:: Error presentado en el método: " + metodoActual.Name + "." + ex.Message, ex);
            }
            return intContadorExistencia;
        }

        /// <summary>
        /// Same shape as ValidarExistenciaPinCliente, but it calls GPIN_CLIENTE_PinValidado. It
        /// returns the first cell as an int, or 0 when there are no rows.
        /// </summary>
        public int ValidarPinValidadoCliente(GpinClienteValidarPin objValidarClientePin)
        {
            MethodBase metodoActual = (new StackFrame()).GetMethod();
            int intValidacionPin;
            try
            {
                using (var objConnection = new SqlConnection(BDConexion.CadenaConexion()))
                {
                    using (var objCommand = new SqlCommand("GPIN_CLIENTE_PinValidado", objConnection))
                    {
                        objCommand.CommandType = CommandType.StoredProcedure;
                        objCommand.Parameters.AddWithValue("P_ICLIENTEID", objValidarClientePin.ClienteId);
                        objCommand.Parameters.AddWithValue("P_ISISTEMAID", objValidarClientePin.SistemaId.Value);
                        objCommand.Parameters.AddWithValue("P_IOPERACIONID", objValidarClientePin.OperacionId.Value);

                        if (objValidarClientePin.Imei.HasValue)
                        {
                            objCommand.Parameters.AddWithValue("P_IMEI", objValidarClientePin.Imei.Value);
                        }
                        else
                        {
                            objCommand.Parameters.AddWithValue("P_IMEI", DBNull.Value);
                        }

                        objConnection.Open();
                        // A DBNull first cell makes Convert.ToInt32 throw, and that arrives as the
                        // wrapped exception.
                        intValidacionPin = Convert.ToInt32(objCommand.ExecuteScalar());
                    }

                    if (objConnection.State != ConnectionState.Closed)
                    {
                        objConnection.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("CapaDatos:: Error presentado en el método: " + metodoActual.Name + "." + ex.Message, ex);
            }
            return intValidacionPin;
        }

        /// <summary>
        /// Sends a client's identifying values with an optional PIN, state, user and WHERE fragment
        /// to GPIN_CLIENTE_ActualizarPin. Each absent optional value goes as NULL.
        /// </summary>
        public void ActualizarEstadoPin(GpinClienteValidarPin objValidarClientePin)
        {
            MethodBase metodoActual = (new StackFrame()).GetMethod();
            try
            {
                using (var objConnection = new SqlConnection(BDConexion.CadenaConexion()))
                {
                    using (var objCommand = new SqlCommand("GPIN_CLIENTE_ActualizarPin", objConnection))
                    {
                        objCommand.CommandType = CommandType.StoredProcedure;
                        objCommand.Parameters.AddWithValue("P_ICLIENTEID", objValidarClientePin.ClienteId);
                        objCommand.Parameters.AddWithValue("P_ISISTEMAID", objValidarClientePin.SistemaId.Value);
                        objCommand.Parameters.AddWithValue("P_IOPERACIONID", objValidarClientePin.OperacionId.Value);

                        if (objValidarClientePin.Imei.HasValue)
                        {
                            objCommand.Parameters.AddWithValue("P_IMEI", objValidarClientePin.Imei.Value);
                        }
                        else
                        {
                            objCommand.Parameters.AddWithValue("P_IMEI", DBNull.Value);
                        }

                        // A blank PIN is sent as NULL rather than as an empty string.
                        if (!string.IsNullOrWhiteSpace(objValidarClientePin.Pin))
                        {
                            objCommand.Parameters.AddWithValue("P_VCHPIN", objValidarClientePin.Pin);
                        }
                        else
                        {
                            objCommand.Parameters.AddWithValue("P_VCHPIN", DBNull.Value);
                        }

                        // Unlike the insert, which always writes state 1, the state here comes
                        // from the caller, or NULL when EstadoId is unset.
                        if (objValidarClientePin.EstadoId.HasValue)
                        {
                            objCommand.Parameters.AddWithValue("P_IESTADOPINID", objValidarClientePin.EstadoId.Value);
                        }
                        else
                        {
                            objCommand.Parameters.AddWithValue("P_IESTADOPINID", DBNull.Value);
                        }

                        if (!string.IsNullOrWhiteSpace(objValidarClientePin.vchUsuario))
                            objCommand.Parameters.AddWithValue("P_VCHUSUARIO", objValidarClientePin.vchUsuario);
                        else
                            objCommand.Parameters.AddWithValue("P_VCHUSUARIO", DBNull.Value);

                        // The fragment is sent only when both SentenciaPropiedades and its
                        // WhereUpdate text are present and not blank. The string travels as a
                        // parameter value, and how it is applied is up to the procedure.
                        if (objValidarClientePin.SentenciaPropiedades != null && !string.IsNullOrWhiteSpace(objValidarClientePin.SentenciaPropiedades.WhereUpdate))
                        {
                            objCommand.Parameters.AddWithValue("P_VQUERYWHERE", objValidarClientePin.SentenciaPropiedades.WhereUpdate);
                        }
                        else
                        {
                            objCommand.Parameters.AddWithValue("P_VQUERYWHERE", DBNull.Value);
                        }


                        objConnection.Open();
                        objCommand.ExecuteNonQuery();
                    }

                    if (objConnection.State != ConnectionState.Closed)
                    {
                        objConnection.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("CapaDatos:: Error presentado en el método: " + metodoActual.Name + "." + ex.Message, ex);
            }
        }

        #endregion Update

        #region Select

        /// <summary>
        /// Obtener por campos de la tabla GPIN_CLIENTE_PIN
        /// </summary>
        /// <param name="objGpinClientePin"></param>
        /// <returns>Tabla GPIN_CLIENTE_PIN</returns>
        public List<GpinClientePin> ObtenerPorCamposClientePin(GpinClientePin objGpinClientePin)
        {
            // The list is created before the try, so a query with no matching rows returns an
            // empty list, never null.
            List<GpinClientePin> lstGpinClientePin = new List<GpinClientePin>();
            MethodBase metodoActual = (new StackFrame()).GetMethod();
            try
            {
                using (var objConnection = new SqlConnection(BDConexion.CadenaConexion()))
                {
                    using (var objCommand = new SqlCommand("ObtenerPorCamposClientePin", objConnection))
                    {
                        objCommand.CommandType = CommandType.StoredProcedure;
                        // Every filter is optional: a null nullable or a blank string becomes
                        // NULL. For example, with only ClienteId = "X" set, all other parameters
                        // are sent as NULL.
                        objCommand.Parameters.AddWithValue("P_ICLIENTEPINID", objGpinClientePin.ClientePinId ?? (object)DBNull.Value);
                        objCommand.Parameters.AddWithValue("P_ICLIENTEID", !string.IsNullOrWhiteSpace(objGpinClientePin.ClienteId) ? (object)objGpinClientePin.ClienteId : DBNull.Value);
                        objCommand.Parameters.AddWithValue("P_ISISTEMAID", objGpinClientePin.SistemaId ?? (object)DBNull.Value);
                        objCommand.Parameters.AddWithValue("P_IOPERACIONID", objGpinClientePin.OperacionId ?? (object)DBNull.Value);
                        objCommand.Parameters.AddWithValue("P_IMEI", objGpinClientePin.Imei ?? (object)DBNull.Value);
                        objCommand.Parameters.AddWithValue("P_IMEDIOENVIOID", objGpinClientePin.MedioEnvioId ?? (object)DBNull.Value);
                        objCommand.Parameters.AddWithValue("P_VCHMEDIOENVIO", !string.IsNullOrWhiteSpace(objGpinClientePin.vchDatoMedioEnvio) ? (object)objGpinClientePin.vchDatoMedioEnvio : DBNull.Value);
                        objCommand.Parameters.AddWithValue("P_VCHPIN", !string.IsNullOrWhiteSpace(objGpinClientePin.Pin) ? (object)objGpinClientePin.Pin : DBNull.Value);
                        objCommand.Parameters.AddWithValue("P_INUMEROINTENTOS", objGpinClientePin.NumeroIntentos ?? (object)DBNull.Value);
                        objCommand.Parameters.AddWithValue("P_INUMEROINTENTOSEXPIRACION", objGpinClientePin.NumeroIntentosExpiracion ?? (object)DBNull.Value);
                        objCommand.Parameters.AddWithValue("P_ITIEMPOMINUTOSEXPIRACION", objGpinClientePin.TiempoMinutosExpiracion ?? (object)DBNull.Value);
                        objCommand.Parameters.AddWithValue("P_DTFECHACREACION", objGpinClientePin.FechadeCreación ?? (object)DBNull.Value);
                        objCommand.Parameters.AddWithValue("P_IESTADOPINID", objGpinClientePin.EstadoPin ?? (object)DBNull.Value);
                        // The null-conditional operator followed by ?? sends NULL when
                        // SentenciaPropiedades or its Inner text is null. Unlike the string
                        // filters above, an empty or blank Inner or WhereSelect is passed as is.
                        objCommand.Parameters.AddWithValue("P_VQUERYINNER", objGpinClientePin.SentenciaPropiedades?.Inner ?? (object)DBNull.Value);
                        objCommand.Parameters.AddWithValue("P_VQUERYWHERE", objGpinClientePin.SentenciaPropiedades?.WhereSelect ?? (object)DBNull.Value);

                        objConnection.Open();

                        // The reader is closed explicitly after the loop. If reading throws, it is
                        // not reached and disposing the connection ends the read.
                        var objDataReader = objCommand.ExecuteReader();
                        while (objDataReader.Read())
                        {
                            // Columns are read by position 0 to 12, so the procedure's select list
                            // must keep this order. Typed getters need matching SQL types:
                            // GetInt64 needs bigint, GetInt32 at column 8 needs int, and
                            // GetDateTime needs a date type, or an InvalidCastException follows.
                            // Each NULL becomes null. Only columns 6 and 7 are trimmed, so a
                            // padded "1234  " becomes "1234", while the client ID at column 1
                            // keeps any padding.
                            lstGpinClientePin.Add(new GpinClientePin
                            {
                                ClientePinId = !objDataReader.IsDBNull(0) ? (long?)objDataReader.GetInt64(0) : default,
                                ClienteId = objDataReader.IsDBNull(1) ? default : objDataReader.GetString(1),
                                SistemaId = !objDataReader.IsDBNull(2) ? (long?)objDataReader.GetInt64(2) : default,
                                OperacionId = !objDataReader.IsDBNull(3) ? (long?)objDataReader.GetInt64(3) : default,
                                Imei = !objDataReader.IsDBNull(4) ? (long?)objDataReader.GetInt64(4) : default,
                                MedioEnvioId = !objDataReader.IsDBNull(5) ? (long?)objDataReader.GetInt64(5) : default,
                                vchDatoMedioEnvio = objDataReader.IsDBNull(6) ? default : objDataReader.GetString(6).Trim(),
                                Pin = objDataReader.IsDBNull(7) ? default : objDataReader.GetString(7).Trim(),
                                NumeroIntentos = !objDataReader.IsDBNull(8) ? (int?)objDataReader.GetInt32(8) : default,
                                NumeroIntentosExpiracion = !objDataReader.IsDBNull(9) ? (long?)objDataReader.GetInt64(9) : default,
                                TiempoMinutosExpiracion = !objDataReader.IsDBNull(10) ? (long?)objDataReader.GetInt64(10) : default,
                                FechadeCreación = !objDataReader.IsDBNull(11) ? (DateTime?)objDataReader.GetDateTime(11) : default,
                                EstadoPin = !objDataReader.IsDBNull(12) ? (long?)objDataReader.GetInt64(12) : default
                            });
                        }
                        objDataReader.Close();

                    }

                    if (objConnection.State != ConnectionState.Closed)
                    {
                        objConnection.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("CapaDatos:: Error presentado en el método: " + metodoActual.Name + "." + ex.Message, ex);
            }
            return lstGpinClientePin;
        }

        /// <summary>
        /// Obtener cantidad de pin por cliente
        /// </summary>
        /// <param name="objGpinClientePin"></param>
        /// <returns>Gets count pin by ID</returns>
        public int ObtenerCantidadPinxCliente(GpinClientePin objGpinClientePin)
        {
            // 0 is returned when the DataSet has no tables, the first table has no rows, or every
            // first cell is NULL.
            int intResultado = 0;
            MethodBase metodoActual = (new StackFrame()).GetMethod();
            try
            {
                using (var objConnection = new SqlConnection(BDConexion.CadenaConexion()))
                {
                    using (var objCommand = new SqlCommand("ObtenerCantidadPinxCliente", objConnection))
                    {
                        objCommand.CommandType = CommandType.StoredProcedure;
                        // These parameters are sent without null mapping. FechadeCreación is
                        // passed as the start date P_DTFECHAINICIAL, not as a creation timestamp.
                        objCommand.Parameters.AddWithValue("P_ICLIENTEID", objGpinClientePin.ClienteId);
                        objCommand.Parameters.AddWithValue("P_ISISTEMAID", objGpinClientePin.SistemaId);
                        objCommand.Parameters.AddWithValue("P_IOPERACIONID", objGpinClientePin.OperacionId);
                        objCommand.Parameters.AddWithValue("P_DTFECHAINICIAL", objGpinClientePin.FechadeCreación);

                        // The connection is opened here, before the command goes to
                        // BDConexion.EjecutarDataSet, which receives it already open.
                        objConnection.Open();

                        var data = BDConexion.EjecutarDataSet(objCommand);

                        if (data.Tables.Count > 0)
                        {
                            if (data.Tables[0].Rows.Count > 0)
                            {
                                // Each row overwrites the result, and NULL cells are skipped, so
                                // the last non-null first cell wins. For rows 3, NULL, 5 it
                                // returns 5; for 3, NULL it returns 3.
                                foreach (DataRow row in data.Tables[0].Rows)
                                {
                                    if (row[0] != DBNull.Value)
                                    {
                                        intResultado = Convert.ToInt32(row[0]);
                                    }
                                }
                            }
                        }
                        // The DataSet is disposed only on the success path.
                        data.Dispose();
                    }

                    if (objConnection.State != ConnectionState.Closed)
                    {
                        objConnection.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("CapaDatos:: Error presentado en el método: " + metodoActual.Name + "." + ex.Message, ex);
            }
            return intResultado;
        }

        #endregion Select

        #region RangoGeneracionPin

        /// <summary>
        /// Obtener inicio de cliente de generacion de pin aleatorio.
        /// </summary>
        /// <param name="intSistemaOperacionId"></param>
        /// <param name="strClientId"></param>
        /// <returns>Gets cliente property by generator Id</returns>
        public GpinClienteGeneracion ObtenerClienteGeneracion(int intSistemaOperacionId, string strClientId)
        {
            // The object is created up front, so the method never returns null. When nothing is
            // found, the caller gets an instance whose properties were never set.
            GpinClienteGeneracion objGpinClienteGeneracion = new GpinClienteGeneracion();
            MethodBase metodoActual = (new StackFrame()).GetMethod();
            try
            {
                using (var objConnection = new SqlConnection(BDConexion.CadenaConexion()))
                {
                    using (var objCommand = new SqlCommand("ObtenerClienteRangoGeneracion", objConnection))
                    {
                        objCommand.CommandType = CommandType.StoredProcedure;
                        // This group of procedures uses the vi prefix for inputs and the vo prefix
                        // for outputs.
                        objCommand.Parameters.AddWithValue("viIIDSISTEMAOPERACION", intSistemaOperacionId);
                        objCommand.Parameters.AddWithValue("viICLIENTEID", strClientId);

                        objConnection.Open();

                        var data = BDConexion.EjecutarDataSet(objCommand);

                        if (data.Tables.Count > 0)
                        {
                            if (data.Tables[0].Rows.Count > 0)
                            {
                                // Every row is copied into the same object, and a NULL cell keeps
                                // the previous row's value. For example, if row one has a
                                // FechaInicio and row two has NULL there, the result mixes row
                                // two's ids with row one's date.
                                foreach (DataRow row in data.Tables[0].Rows)
                                {
                                    if (row[0] != DBNull.Value)
                                    {
                                        objGpinClienteGeneracion.ClienteGeneracionId = Convert.ToInt64(row[0]);
                                    }
                                    if (row[1] != DBNull.Value)
                                    {
                                        objGpinClienteGeneracion.SistemaOperacionId = Convert.ToInt64(row[1]);
                                    }
                                    if (row[2] != DBNull.Value)
                                    {
                                        // The client ID is taken with ToString rather than a typed
                                        // read, so any non-null SQL type is accepted.
                                        objGpinClienteGeneracion.ClienteId = row[2].ToString();
                                    }
                                    if (row[3] != DBNull.Value)
                                    {
                                        objGpinClienteGeneracion.FechaInicio = Convert.ToDateTime(row[3]);
                                    }
                                }
                            }
                        }
                        data.Dispose();
                    }

                    if (objConnection.State != ConnectionState.Closed)
                    {
                        objConnection.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("CapaDatos:: Error presentado en el método: " + metodoActual.Name + "." + ex.Message, ex);
            }
            return objGpinClienteGeneracion;
        }

        /// <summary>
        /// Insertar inicio de cliente de generacion de pin aleatorio.
        /// </summary>
        /// <param name="objGpinClienteGeneracion"></param>
        /// <returns></returns>
        public string InsertarClienteRangoGeneracion(GpinClienteGeneracion objGpinClienteGeneracion)
        {
            MethodBase metodoActual = (new StackFrame()).GetMethod();
            // Starts empty, and the output value replaces it after a successful execution.
            string strCodigoRespuesta = "";
            try
            {
                using (var objConnection = new SqlConnection(BDConexion.CadenaConexion()))
                {
                    using (var objCommand = new SqlCommand("InsertarClienteRangoGeneracion", objConnection))
                    {
                        objCommand.CommandType = CommandType.StoredProcedure;
                        // Only the system-operation id, client id and start date are sent. The
                        // procedure's varchar output is returned as the response code.
                        objCommand.Parameters.AddWithValue("viIIDSISTEMAOPERACION", objGpinClienteGeneracion.SistemaOperacionId);
                        objCommand.Parameters.AddWithValue("viICLIENTEID", objGpinClienteGeneracion.ClienteId);
                        objCommand.Parameters.AddWithValue("viDTFECHACREACION", objGpinClienteGeneracion.FechaInicio);
                        // Variable-length output parameters need an explicit size. Any result
                        // longer than 1000 characters comes back truncated.
                        objCommand.Parameters.Add("voRESULT", SqlDbType.VarChar, 1000).Direction = ParameterDirection.Output;

                        objConnection.Open();
                        objCommand.ExecuteNonQuery();

                        // When the procedure leaves voRESULT NULL, the value is DBNull, and
                        // DBNull.ToString() gives an empty string rather than an exception.
                        strCodigoRespuesta = objCommand.Parameters["voRESULT"].Value.ToString();
                    }

                    if (objConnection.State != ConnectionState.Closed)
                    {
                        objConnection.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("CapaDatos:: Error presentado en el método: " + metodoActual.Name + "." + ex.Message, ex);
            }
            return strCodigoRespuesta;
        }

        /// <summary>
        /// Actualizar inicio de cliente de generacion de pin aleatorio.
        /// </summary>
        /// <param name="objGpinClienteGeneracion"></param>
        /// <returns></returns>
        public string ActualizarClienteRangoGeneracion(GpinClienteGeneracion objGpinClienteGeneracion)
        {
            MethodBase metodoActual = (new StackFrame()).GetMethod();
            string strCodigoRespuesta = "";
            try
            {
                using (var objConnection = new SqlConnection(BDConexion.CadenaConexion()))
                {
                    using (var objCommand = new SqlCommand("ActualizarCliRangoGeneracion", objConnection))
                    {
                        objCommand.CommandType = CommandType.StoredProcedure;
                        objCommand.Parameters.AddWithValue("viIIDCLIENTEGENERACION", objGpinClienteGeneracion.ClienteGeneracionId);
                        objCommand.Parameters.AddWithValue("viIIDSISTEMAOPERACION", objGpinClienteGeneracion.SistemaOperacionId);
                        objCommand.Parameters.AddWithValue("viICLIENTEID", objGpinClienteGeneracion.ClienteId);
                        objCommand.Parameters.AddWithValue("viDTFECHACREACION", objGpinClienteGeneracion.FechaInicio);
                        objCommand.Parameters.Add("voRESULT", SqlDbType.VarChar, 1000).Direction = ParameterDirection.Output;

                        objConnection.Open();
                        objCommand.ExecuteNonQuery();

                        // As in the insert, a NULL result comes back as an empty string, and
                        // outputs longer than 1000 characters are truncated.
                        strCodigoRespuesta = objCommand.Parameters["voRESULT"].Value.ToString();
                    }

                    if (objConnection.State != ConnectionState.Closed)
                    {
                        objConnection.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("CapaDatos:: Error presentado en el método: " + metodoActual.Name + "." + ex.Message, ex);
            }
            return strCodigoRespuesta;
        }

        #endregion RangoGeneracionPin
    }
}
