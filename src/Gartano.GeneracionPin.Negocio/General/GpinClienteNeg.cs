using Gartano.GeneracionPin.Datos.General;
using Gartano.GeneracionPin.Entidades.General;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Mail;
using System.Text.RegularExpressions;

namespace Gartano.GeneracionPin.Negocio.General
{
    public class GpinClienteNeg
    {
        private GpinClienteDALC _objGpinClienteDALC;
        private GpinClientesBloqueadosNeg _objClientesBloqueadosNeg = new GpinClientesBloqueadosNeg();

        public GpinClienteNeg()
        {
            _objGpinClienteDALC = new GpinClienteDALC();
        }

        /// <summary>
        /// Metodo que realiza el ingreso de los datos enviados del cliente
        /// </summary>
        /// <param name="objCliente">objeto tipo GpinClientePin que contiene lo datos del cliente</param>
        /// <returns></returns>
        public long IngresarReporte(GpinClientePin objCliente)
        {
            return _objGpinClienteDALC.IngresarReporte(objCliente);
        }

        /// <summary>
        /// Metodo que registra el listado de propiedades enviadas por el cliente.
        /// </summary>
        /// <param name="objCliente">Objeto GpinClientePin que tiene asociado el listado de propiedades enviados por el cliente.</param>
        /// <param name="lngIdPropiedad">Int64 que representa el Id de la propiedad que se esta almacenando en el momento.</param>
        public void IngresarReportePropiedades(GpinClientePin objCliente, long lngIdPropiedad, bool blnObligatorias)
        {
            // Properties are stored only when blnObligatorias is true; otherwise the call does
            // nothing.
            if (blnObligatorias)
                _objGpinClienteDALC.IngresarReportePropiedades(objCliente, lngIdPropiedad);
        }

        public int ValidarPinGenerado(string strClienteId, string strPin)
        {
            return _objGpinClienteDALC.ValidarPinGenerado(strClienteId, strPin);
        }

        /// <summary>
        /// Metodo que suma un intento del cliente o envia el pin a estado bloqueado.
        /// </summary>
        /// <param name="objValidarClientePin">Objeto GpinClienteValidarPin que contiene los datos del cliente que conforman su pin</param>
        /// <returns></returns>
        public void SumarIntento(GpinClienteValidarPin objValidarClientePin)
        {
            _objGpinClienteDALC.SumarIntento(objValidarClientePin);
        }

        /// <summary>
        /// Metodo de validacion que determina si existe un pin para el cliente.
        /// </summary>
        /// <param name="objValidarClientePin">Objeto GpinClienteValidarPin que contiene los datos del cliente que conforman su pin</param>
        /// <returns></returns>
        public int ValidarExistenciaPinCliente(GpinClienteValidarPin objValidarClientePin)
        {
            return _objGpinClienteDALC.ValidarExistenciaPinCliente(objValidarClientePin);
        }

        /// <summary>
        /// Metodo que valida si el pin del cliente ya fue previamente validado
        /// </summary>
        /// <param name="objValidarClientePin">Objeto GpinClienteValidarPin que contiene los datos del cliente que conforman su pin</param>
        /// <returns></returns>
        public int ValidarPinValidadoCliente(GpinClienteValidarPin objValidarClientePin)
        {
            return _objGpinClienteDALC.ValidarPinValidadoCliente(objValidarClientePin);
        }

        /// <summary>
        /// Metodo que realiza la posterior modificacion del pin del cliente de acuerdo a la validacion respectiva, 
        /// si la validacion del pin es incorrecta el estado queda como incorrecto.
        /// </summary>
        /// <param name="objValidarClientePin">Objeto GpinClienteValidarPin que contiene los datos del cliente que conforman su pin</param>
        public void ActualizarEstadoPin(GpinClienteValidarPin objValidarClientePin, bool blnObligatorias)
        {
            GpinSentenciaPropiedades objSentenciaPropiedades = new GpinSentenciaPropiedades();

            // & evaluates both operands. Both are plain bool reads, so the result is the same as
            // with &&.
            if (objValidarClientePin.ListadoPropiedades != null & blnObligatorias)
            {
                objSentenciaPropiedades = ArmarSentenciaPropiedades(objValidarClientePin.ListadoPropiedades);
                objValidarClientePin.SentenciaPropiedades = objSentenciaPropiedades;
            }

            _objGpinClienteDALC.ActualizarEstadoPin(objValidarClientePin);
        }

        /// <summary>
        /// metodo de validacion que retorna el número de elementos o clientes que existen de acuerdo 
        /// a los datos parametrizados y enviados por el cliente
        /// </summary>
        /// <param name="objValidarClientePin">Objeto GpinClienteValidarPin que contiene los datos del cliente que conforman su pin</param>
        /// <returns></returns>
        public int ValidarExistenciaClientePinxIntentos(GpinClienteValidarPin objValidarClientePin, string strPinEncriptado, bool blnObligatorias)
        {
            int intExisteClienteIntentos = 0;
            List<GpinClientePin> lstClientePin = new List<GpinClientePin>();

            GpinClientePin objClientePin = new GpinClientePin();
            GpinClientePin objElementClientePin = new GpinClientePin();
            GpinSentenciaPropiedades objSentenciaPropiedades = new GpinSentenciaPropiedades();


            objClientePin.ClienteId = objValidarClientePin.ClienteId;
            objClientePin.SistemaId = objValidarClientePin.SistemaId;
            objClientePin.OperacionId = objValidarClientePin.OperacionId;
            objClientePin.Imei = objValidarClientePin.Imei;
            // Only active PINs (EstadoPin 1) that match the trimmed encrypted PIN are counted. A
            // null strPinEncriptado throws NullReferenceException.
            objClientePin.Pin = strPinEncriptado.Trim();

            objClientePin.EstadoPin = 1;

            if (objValidarClientePin.ListadoPropiedades != null & blnObligatorias)
            {
                objSentenciaPropiedades = ArmarSentenciaPropiedades(objValidarClientePin.ListadoPropiedades);
                objClientePin.SentenciaPropiedades = objSentenciaPropiedades;
            }

            //se valida la cantidad de registros
            lstClientePin = _objGpinClienteDALC.ObtenerPorCamposClientePin(objClientePin);

            if (lstClientePin != null && lstClientePin.Any())
            {
                objElementClientePin = lstClientePin.FirstOrDefault();

                // Only the first row is checked, and .Value throws if either count is null. With 2
                // attempts and a limit of 3 the row count is returned; with 3 and 3 the result is
                // 0.
                if (objElementClientePin.NumeroIntentos.Value < objElementClientePin.NumeroIntentosExpiracion.Value)
                {
                    intExisteClienteIntentos = lstClientePin.Count;
                }
            }

            return intExisteClienteIntentos;
        }

        /// <summary>
        /// Metodo de validacion que retorna el número de elementos o clientes que existen de acuerdo 
        /// a los datos parametrizados
        /// </summary>
        /// <param name="objValidarClientePin">Objeto GpinClienteValidarPin que contiene los datos del cliente que conforman su pin</param>
        /// <returns></returns>
        public int ValidarExistenciaClientePinxTiempo(GpinClienteValidarPin objValidarClientePin, string strPinEncriptado, bool blnObligatorias)
        {
            int intExisteClienteTiempo = 0;
            List<GpinClientePin> lstClientePin = new List<GpinClientePin>();

            GpinClientePin objClientePin = new GpinClientePin();
            GpinClientePin objElementClientePin = new GpinClientePin();
            GpinSentenciaPropiedades objSentenciaPropiedades = new GpinSentenciaPropiedades();

            objClientePin.ClienteId = objValidarClientePin.ClienteId;
            objClientePin.SistemaId = objValidarClientePin.SistemaId;
            objClientePin.OperacionId = objValidarClientePin.OperacionId;
            objClientePin.Imei = objValidarClientePin.Imei;
            objClientePin.Pin = strPinEncriptado.Trim();
            objClientePin.EstadoPin = 1;

            if (objValidarClientePin.ListadoPropiedades != null & blnObligatorias)
            {
                objSentenciaPropiedades = ArmarSentenciaPropiedades(objValidarClientePin.ListadoPropiedades);
                objClientePin.SentenciaPropiedades = objSentenciaPropiedades;
            }

            //se valida la cantidad de registros
            lstClientePin = _objGpinClienteDALC.ObtenerPorCamposClientePin(objClientePin);

            if (lstClientePin != null && lstClientePin.Any())
            {
                // Returns the number of matching active rows with no attempt check. 0 means none
                // were found.
                intExisteClienteTiempo = lstClientePin.Count;
            }

            return intExisteClienteTiempo;
        }

        /// <summary>
        /// metodo de validacion que retorna un valor booleano si el número de intentos es excedido.
        /// </summary>
        /// <param name="objValidarClientePin">Objeto GpinClienteValidarPin que contiene los datos del cliente que conforman su pin</param>
        /// <returns></returns>
        public bool ValidarNumeroIntentosExcedidosPin(GpinClienteValidarPin objValidarClientePin, bool blnObligatorias)
        {
            bool blnIntentosExcedidos = false;
            List<GpinClientePin> lstClientePin = new List<GpinClientePin>();
            GpinClientePin objClientePin = new GpinClientePin();
            GpinClientePin objElementClientePin = new GpinClientePin();
            GpinSentenciaPropiedades objSentenciaPropiedades = new GpinSentenciaPropiedades();
            
            // No Pin filter is set here, so any active PIN for this client, system, operation and
            // IMEI is considered.
            objClientePin.ClienteId = objValidarClientePin.ClienteId;
            objClientePin.SistemaId = objValidarClientePin.SistemaId;
            objClientePin.OperacionId = objValidarClientePin.OperacionId;
            objClientePin.Imei = objValidarClientePin.Imei;

            objClientePin.EstadoPin = 1;

            if (objValidarClientePin.ListadoPropiedades != null & blnObligatorias)
            {
                objSentenciaPropiedades = ArmarSentenciaPropiedades(objValidarClientePin.ListadoPropiedades);
                objClientePin.SentenciaPropiedades = objSentenciaPropiedades;
            }

            //se valida la cantidad de registros
            lstClientePin = _objGpinClienteDALC.ObtenerPorCamposClientePin(objClientePin);

            if (lstClientePin != null && lstClientePin.Any())
            {
                objElementClientePin = lstClientePin.FirstOrDefault();

                // The comparison is strict. With 3 attempts and a limit of 3 the result is false;
                // only 4 returns true.
                if (objElementClientePin.NumeroIntentos.Value > objElementClientePin.NumeroIntentosExpiracion.Value)
                {
                    blnIntentosExcedidos = true;
                }
            }

            return blnIntentosExcedidos;
        }

        /// <summary>
        /// Metodo validacion que retorna un valor booleano si la validacion del pin es por numero de intentos.
        /// </summary>
        /// <param name="objValidarClientePin">Objeto GpinClienteValidarPin que contiene los datos del cliente que conforman su pin</param>
        /// <returns></returns>
        public bool EsPorNumeroIntentosClientePin(GpinClienteValidarPin objValidarClientePin, bool blnObligatorias)
        {
            bool blnEsPorIntentosPin = false;
            List<GpinClientePin> lstClientePin = new List<GpinClientePin>();
            GpinClientePin objClientePin = new GpinClientePin();
            GpinClientePin objElementClientePin = new GpinClientePin();
            GpinSentenciaPropiedades objSentenciaPropiedades = new GpinSentenciaPropiedades();

            objClientePin.ClienteId = objValidarClientePin.ClienteId;
            objClientePin.SistemaId = objValidarClientePin.SistemaId;
            objClientePin.OperacionId = objValidarClientePin.OperacionId;
            objClientePin.Imei = objValidarClientePin.Imei;
            objClientePin.EstadoPin = 1;

            if (objValidarClientePin.ListadoPropiedades != null & blnObligatorias)
            {
                objSentenciaPropiedades = ArmarSentenciaPropiedades(objValidarClientePin.ListadoPropiedades);
                objClientePin.SentenciaPropiedades = objSentenciaPropiedades;
            }

            //se valida la cantidad de registros
            lstClientePin = _objGpinClienteDALC.ObtenerPorCamposClientePin(objClientePin);

            if (lstClientePin != null && lstClientePin.Any())
            {
                objElementClientePin = lstClientePin.FirstOrDefault();
                // Only NumeroIntentosExpiracion is checked for a value.
                // TiempoMinutosExpiracion.Value throws InvalidOperationException if it is null.
                if (objElementClientePin.NumeroIntentosExpiracion.HasValue)
                {
                    if (objElementClientePin.NumeroIntentosExpiracion.Value > objElementClientePin.TiempoMinutosExpiracion.Value)
                    {
                        blnEsPorIntentosPin = true;
                    }
                }
            }

            return blnEsPorIntentosPin;
        }

        /// <summary>
        /// Metodo de validacion que realiza la validacion de expiracion por tiempo del pin.
        /// </summary>
        /// <param name="objValidarClientePin">Objeto GpinClienteValidarPin que contiene los datos del cliente que conforman su pin</param>
        /// <returns></returns>
        public bool ValidarFechaExpiracionPorPin(GpinClienteValidarPin objValidarClientePin, string strPinEncriptado, bool blnObligatorias)
        {
            bool blnFechaExpirada = false;
            List<GpinClientePin> lstClientePin = new List<GpinClientePin>();
            GpinClientePin objClientePin = new GpinClientePin();
            GpinClientePin objElementClientePin = new GpinClientePin();
            GpinSentenciaPropiedades objSentenciaPropiedades = new GpinSentenciaPropiedades();

            objClientePin.ClienteId = objValidarClientePin.ClienteId;
            objClientePin.SistemaId = objValidarClientePin.SistemaId;
            objClientePin.OperacionId = objValidarClientePin.OperacionId;
            objClientePin.Imei = objValidarClientePin.Imei;
            objClientePin.Pin = strPinEncriptado.Trim();
            objClientePin.EstadoPin = 1;

            if (objValidarClientePin.ListadoPropiedades != null & blnObligatorias)
            {
                objSentenciaPropiedades = ArmarSentenciaPropiedades(objValidarClientePin.ListadoPropiedades);
                objClientePin.SentenciaPropiedades = objSentenciaPropiedades;
            }

            //se valida la cantidad de registros
            lstClientePin = _objGpinClienteDALC.ObtenerPorCamposClientePin(objClientePin);

            if (lstClientePin != null && lstClientePin.Any())
            {
                objElementClientePin = lstClientePin.FirstOrDefault();

                // Example: created at 10:00 with 15 minutes gives an expiry of 10:15. At exactly
                // 10:15 the difference is 0, which already counts as expired. Null creation date
                // or minutes throws.
                if ((objElementClientePin.FechadeCreación.Value.AddMinutes(objElementClientePin.TiempoMinutosExpiracion.Value) - DateTime.Now).TotalMinutes <= 0)
                {
                    blnFechaExpirada = true;
                }
            }
            return blnFechaExpirada;
        }

        /// <summary>
        /// Metodo que valida que la direccion de correo tenga un formato correcto.
        /// </summary>
        /// <param name="strCorreoElectronico">String con la direccion de correo electronico a la que se le esta validando el formato.</param>
        /// <returns></returns>
        public bool ValidarFormatoCorreoElectronico(String strEmailAddress)
        {
            bool blnCorreoValido = false;
            try
            {
                string strPattern = @"^(?(\"")(\"".+?\""@)|(([0-9a-zA-Z]((\.(?!\.))|[-!#\$%&'\*\+/=\?\^`\{\}\|~\w])*)(?<=[0-9a-zA-Z])@))(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-zA-Z][-\w]*[0-9a-zA-Z]\.)+[a-zA-Z]{2,6}))$";

                blnCorreoValido = Regex.IsMatch(strEmailAddress, strPattern);

                // MailAddress throws FormatException on addresses it rejects, which the catch
                // turns into false. It adds a second check after the regex.
                MailAddress objMailAddress = new MailAddress(strEmailAddress);
            }
            catch
            {
                // A null address also ends here, because Regex.IsMatch throws
                // ArgumentNullException.
                blnCorreoValido = false;
            }
            return blnCorreoValido;
        }

        /// <summary>
        /// Metodo que valida que el numero celular tenga un formato correcto de 10 digitos numericos.
        /// </summary>
        /// <param name="strNumeroCelular">String que tiene el numero celular que se le este verificando el formato.</param>
        /// <returns></returns>
        public bool ValidarFormatoNumeroCelular(string strNumeroCelular)
        {
            bool blnNumeroValido = false;
            long lngValor = 0;
            // Surrounding spaces are allowed, since the length is taken after Trim. Signs, dashes
            // and inner spaces are rejected: " 3001234567 " passes, "300-123-4567" fails. A null
            // argument throws NullReferenceException.
            if (strNumeroCelular.Trim().Length == 10 && long.TryParse(strNumeroCelular, NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite, CultureInfo.InvariantCulture, out lngValor))
            {
                blnNumeroValido = true;
            }
            return blnNumeroValido;
        }

        /// <summary>
        /// Builds SQL fragments from the properties. Example with (5, "a'b") and (7, "x"):
        /// WhereSelect becomes " AND (P1.IIDPROPIEDADES = 5 AND P1.VCHVALOR='a''b') AND (P2... = 7
        /// ...='x')", so every property must match through its own join P1, P2. WhereUpdate becomes
        /// " AND ( (PP... = 5 ...) OR (PP... = 7 ...) )", so any one property matches. The host
        /// statements must define the aliases C, PP and P.
        /// </summary>
        public GpinSentenciaPropiedades ArmarSentenciaPropiedades(List<Propiedad> objPropiedades)
        {
            GpinSentenciaPropiedades objSentenciaPropiedades = new GpinSentenciaPropiedades();

            string strCadenaInner = "";
            string strCadenaWhereUpdate = "";
            string strCadenaWhereSelect = "";
            int intConteoPropiedad = 0;

            // A null list throws NullReferenceException, which is why callers test for null first.
            // An empty list leaves all three fragments empty.
            foreach (Propiedad propiedadActual in objPropiedades)
            {
                intConteoPropiedad++;
                //generar cadena comparativa
                string strValorSeguro = (propiedadActual.Valor ?? "").Replace("'", "''");

                strCadenaInner = strCadenaInner + " INNER JOIN GPIN_CLIENTE_PIN_PROPIEDADES P" + intConteoPropiedad.ToString() + " ON P" + intConteoPropiedad.ToString() + ".ICLIENTEPINID = C.ICLIENTEPINID ";
                strCadenaWhereUpdate = strCadenaWhereUpdate + ((intConteoPropiedad == 1) ? " AND (" : "") + ((intConteoPropiedad > 1) ? " OR " : "") + " (PP.IIDPROPIEDADES = " + propiedadActual.IdPropiedad.ToString() + " AND P.VCHVALOR='" + strValorSeguro + "') ";
                strCadenaWhereSelect = strCadenaWhereSelect + " AND (P" + intConteoPropiedad.ToString() + ".IIDPROPIEDADES = " + propiedadActual.IdPropiedad.ToString() + " AND P" + intConteoPropiedad.ToString() + ".VCHVALOR='" + strValorSeguro + "') ";

            }

            // The closing parenthesis is added only when the loop opened one, so an empty list
            // yields "" and not ")".
            if (strCadenaWhereUpdate != "")
            {
                strCadenaWhereUpdate = strCadenaWhereUpdate + ")";
            }

            objSentenciaPropiedades.Inner = strCadenaInner;
            objSentenciaPropiedades.WhereUpdate = strCadenaWhereUpdate;
            objSentenciaPropiedades.WhereSelect = strCadenaWhereSelect;

            return objSentenciaPropiedades;

        }

        public int ObtenerCantidadPinxCliente(GpinClientePin objGpinClientePin, GpinSistemaOperacion objGpinSistemaOperacion)
        {
            GpinClienteGeneracion objGpinCliente = _objGpinClienteDALC.ObtenerClienteGeneracion(Convert.ToInt32(objGpinSistemaOperacion.ISistemaOperacionId), objGpinClientePin.ClienteId);

            DateTime nuevaFecha = new DateTime();

            // Without a stored generation row, the else branch starts a new window at now and
            // inserts it.
            if (objGpinCliente.ClienteGeneracionId.HasValue)
            {
                // A range code that matches none of these branches leaves nuevaFecha at
                // DateTime.MinValue, so the window is treated as lapsed.
                // IRangoGeneracionValor.Value throws if it is null.
                if (objGpinClientePin.IRangoGeneracion == (int)EnumeradoresRangoGeneracion.Minuto)
                {
                    nuevaFecha = objGpinCliente.FechaInicio.AddMinutes(objGpinClientePin.IRangoGeneracionValor.Value);
                }
                else if (objGpinClientePin.IRangoGeneracion == (int)EnumeradoresRangoGeneracion.Hora)
                {
                    nuevaFecha = objGpinCliente.FechaInicio.AddHours(objGpinClientePin.IRangoGeneracionValor.Value);
                }
                else if (objGpinClientePin.IRangoGeneracion == (int)EnumeradoresRangoGeneracion.Semana)
                {
                    // Weeks are converted to days. For example, 2 weeks becomes AddDays(14).
                    nuevaFecha = objGpinCliente.FechaInicio.AddDays(objGpinClientePin.IRangoGeneracionValor.Value * 7);
                }
                else if (objGpinClientePin.IRangoGeneracion == (int)EnumeradoresRangoGeneracion.Dia)
                {
                    nuevaFecha = objGpinCliente.FechaInicio.AddDays(objGpinClientePin.IRangoGeneracionValor.Value);
                }
                else if (objGpinClientePin.IRangoGeneracion == (int)EnumeradoresRangoGeneracion.Mes)
                {
                    nuevaFecha = objGpinCliente.FechaInicio.AddMonths(objGpinClientePin.IRangoGeneracionValor.Value);
                }
                else if (objGpinClientePin.IRangoGeneracion == (int)EnumeradoresRangoGeneracion.Anio)
                {
                    nuevaFecha = objGpinCliente.FechaInicio.AddYears(objGpinClientePin.IRangoGeneracionValor.Value);
                }

                // Example: start at 08:00 with Hora and a value of 2 gives an end of 10:00. At
                // 09:30 the original start is kept, so the count covers the current window.
                if (nuevaFecha >= DateTime.Now)
                {
                    objGpinClientePin.FechadeCreación = objGpinCliente.FechaInicio;
                }
                else
                {
                    // When the window has lapsed but the client is blocked (1), the old start is
                    // kept. The window is not reset while the client stays blocked.
                    if (_objClientesBloqueadosNeg.ConsultaClienteBloqueado(new GpinClientesBloqueados() { ClienteId = objGpinClientePin.ClienteId, SistemaOperacionId = Convert.ToInt64(objGpinSistemaOperacion.ISistemaOperacionId) }) == (int)EnumeradoresBloqueo.Inactivo)
                    {
                        objGpinClientePin.FechadeCreación = objGpinCliente.FechaInicio;
                    }
                    else
                    {
                        // Otherwise a new window starts now and is saved through
                        // ActualizarClienteRangoGeneracion.
                        objGpinClientePin.FechadeCreación = DateTime.Now;
                        objGpinCliente.SistemaOperacionId = objGpinSistemaOperacion.ISistemaOperacionId;
                        objGpinCliente.ClienteId = objGpinClientePin.ClienteId;
                        objGpinCliente.FechaInicio = DateTime.Now;
                        _objGpinClienteDALC.ActualizarClienteRangoGeneracion(objGpinCliente);
                    }
                }
            }
            else
            {
                objGpinClientePin.FechadeCreación = DateTime.Now;
                objGpinCliente.SistemaOperacionId = objGpinSistemaOperacion.ISistemaOperacionId;
                objGpinCliente.ClienteId = objGpinClientePin.ClienteId;
                objGpinCliente.FechaInicio = DateTime.Now;
                _objGpinClienteDALC.InsertarClienteRangoGeneracion(objGpinCliente);
            }

            // FechadeCreación is set on every path above before this count runs, and this call
            // receives the same objGpinClientePin object.
            return _objGpinClienteDALC.ObtenerCantidadPinxCliente(objGpinClientePin);
        }


    }
}
