/*
 * Generates, sends, validates and migrates client PINs, and answers QR and audit lookups, using
 * the business classes held in the fields. Each public entry point first runs a validation method
 * that adds error codes to the shared _objComponenteValidacionesResponseResult. It continues only
 * while that object's ListExcepcionResult is still empty. GenerarPin makes a random PIN and stores
 * only its Rijndael ciphertext. It can send the PIN as text or as a QR through an HTTP PUT, then
 * inactivates earlier PINs and inserts a new report. ValidarPin encrypts the submitted PIN with
 * the same key and fixed IV, so the comparison with stored data is made on ciphertext. Property
 * validation sets blnCountObligatorias, which later data calls receive, so validation has to run
 * first on the same instance.
 */
using Gartano.GeneracionPin.Entidades.Data;
using Gartano.GeneracionPin.Entidades.General;
using Gartano.GeneracionPin.Negocio.General;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Web.Hosting;
using static Gartano.GeneracionPin.Entidades.Enums.GeneracionPinEnums;

namespace Gartano.GeneracionPin.Negocio.Servicio
{
    /// <summary>
    /// State kept in the fields (the accumulated validation codes, blnCountObligatorias and
    /// intTipoGeneracion) lasts as long as the object, and nothing in this class resets it between
    /// calls. Reusing one instance for several requests therefore carries codes and flags from one
    /// request into the next.
    /// </summary>
    public class ServicioGeneracionPin
    {
        GpinClienteNeg _objClienteneg = new GpinClienteNeg();
        GpinLogErrorNeg _objLogErrores = new GpinLogErrorNeg();
        GpinConfiguracionNeg _objConfiguracion = new GpinConfiguracionNeg();
        GpinConfiguracionQRNeg _objConfiguracionQR = new GpinConfiguracionQRNeg();
        GpinSistemaOperacionNeg _objClientSistemaOperacionNeg = new GpinSistemaOperacionNeg();
        GpinMedioEnvioNeg _objClientMedioEnvioNeg = new GpinMedioEnvioNeg();
        GpinSistemasNeg _objClientSistemasNeg = new GpinSistemasNeg();
        GpinOperacionNeg _objClientOperacionNeg = new GpinOperacionNeg();
        GpinEstadoPinNeg _objClientEstadoPiNeg = new GpinEstadoPinNeg();
        GpinPropiedadesNeg _objClientPropiedadesNeg = new GpinPropiedadesNeg();
        /// <summary>
        /// Shared accumulator for validation and error codes. Every Validar* method adds codes here
        /// instead of returning them, and each public entry point checks ListExcepcionResult for
        /// emptiness to decide whether to continue. GenerarPin also uses it to build the message
        /// texts it returns.
        /// </summary>
        GpinResponseResultNeg _objComponenteValidacionesResponseResult = new GpinResponseResultNeg();
        GpinClientesBloqueadosNeg _objClientesBloqueadosNeg = new GpinClientesBloqueadosNeg();
        GpinClienteQRNeg _objGpinClienteQRNeg = new GpinClienteQRNeg();
        /// <summary>
        /// Trace writer, built with the LEVELLOG application setting. EnviarNotificacion uses it to
        /// record the request, the response or the error of each notification call.
        /// </summary>
        GpinTraceabilityNeg _objGpinTraceabilityNeg = new GpinTraceabilityNeg(System.Configuration.ConfigurationManager.AppSettings["LEVELLOG"]);
        /// <summary>
        /// A second GpinResponseResultNeg, separate from the accumulator. ValidarPin uses it only
        /// to build the MensajeResult texts for codes 7045 and 7063.
        /// </summary>
        GpinResponseResultNeg _objGpinResponseResultNeg = new GpinResponseResultNeg();
        GpinSistemaOperacion _objGpinSistemaOperacion = new GpinSistemaOperacion();

        /// <summary>
        /// Set to true by validaPropiedadesDinamicas or validaPropiedadesMigrar when the
        /// sistema-operación has mandatory properties and the request carries a property list.
        /// Nothing in this class sets it back to false. It is passed to ActualizarEstadoPin,
        /// IngresarReportePropiedades and the PIN lookups in ValidarPin.
        /// </summary>
        bool blnCountObligatorias;
        /// <summary>
        /// Starts at 1 and is overwritten in GenerarPin from the sistema-operación configuration.
        /// The value 2 selects the QR path, both here and in the request body built by
        /// EnviarNotificacion.
        /// </summary>
        int intTipoGeneracion = 1;

        /// <summary>
        /// Validates the request, generates a unique PIN and stores it encrypted, and sends it when
        /// the sistema-operación asks for a notification. It then inactivates earlier PINs and
        /// inserts the report. Validation failures return MensajeResult "NoEsValido" with the
        /// accumulated codes. Notification failures return the parsed service message with code
        /// 7018. Exceptions return 7064 or 7019, unless codes were already present.
        /// </summary>
        public GpinResponseResult GenerarPin(GpinClientePin objClientePin, string strGuidTraceParent)
        {
            GpinResponseResult objRespuestaGenerarPin = new GpinResponseResult();

            // Runs outside the try block, so an exception thrown by a lookup during validation
            // reaches this method's caller instead of the catch below. Its boolean result is
            // ignored; only the codes it adds matter.
            ValidarDatosEntradaGenerarPin(objClientePin);

            if (_objComponenteValidacionesResponseResult.ListExcepcionResult == null || !_objComponenteValidacionesResponseResult.ListExcepcionResult.Any())
            {
                string strPinGenerado = string.Empty;
                bool blnBandera = false;
                string strPinEncriptado = string.Empty;

                try
                {
                    // Repeats until it finds a PIN whose ciphertext is not already stored for this
                    // client and that is not made only of letters. The encryption uses a fixed key
                    // and IV, so equal PINs give equal ciphertext, and the existence check can
                    // compare ciphertext directly.
                    while (!blnBandera)
                    {
                        strPinGenerado = FabricarPin(objClientePin);
                        strPinEncriptado = EncriptarDatos(strPinGenerado);

                        if (ValidarExistenciaPIN(objClientePin.ClienteId, strPinEncriptado) == 0)
                        {
                            if (!ValidarSoloLetras(strPinGenerado))
                            {
                                if (!ValidarSoloNumeros(strPinGenerado) || ValidarSoloNumeros(strPinGenerado))
                                {
                                    blnBandera = true;
                                }
                            }
                        }
                    }

                    // From here on objClientePin.Pin holds the Base64 ciphertext. The plain PIN
                    // survives only in strPinGenerado, and UrlNotificacionQR and
                    // EnviarNotificacion read the encrypted value from objClientePin.Pin.
                    objClientePin.Pin = strPinEncriptado;

                    // A null MedioEnvioId is looked up as 0, and IEstadoMedioEnvio = 1 restricts
                    // the lookup to the active state. The result supplies VchNombreMedioEnvio,
                    // which decides between the SMS and SMTP templates.
                    GpinMedioEnvio objGpinMedioEnvioRequest = new GpinMedioEnvio()
                    {
                        IMedioEnvioId = objClientePin.MedioEnvioId == null ? 0 : objClientePin.MedioEnvioId,
                        IEstadoMedioEnvio = 1,
                    };

                    GpinMedioEnvio objGpinMedioEnvio = _objClientMedioEnvioNeg.ObtenerMedioEnvioxId(objGpinMedioEnvioRequest);

                    GpinSistemaOperacion objSistemaOperacion = new GpinSistemaOperacion()
                    {
                        ISistemaId = objClientePin.SistemaId,
                        IOperacionId = objClientePin.OperacionId
                    };

                    GpinNotificationResult objNotificationResult = new GpinNotificationResult();
                    // A result of 2 selects QR delivery. Any other value sends the plain PIN as
                    // the template content.
                    intTipoGeneracion = _objClientSistemaOperacionNeg.ValidarTipoGeneracionPin(objSistemaOperacion);
                    string strPinSend = string.Empty;
                    string strGenerateQR = string.Empty;
                    bool blnEnviarNotificacion = _objClientSistemaOperacionNeg.ValidarEnvioNotificacion(objSistemaOperacion);
                    if (blnEnviarNotificacion)
                    {
                        // The id comes back as an object and is parsed through its string form.
                        // Convert.ToString turns null into an empty string, so a missing id makes
                        // int.Parse throw a FormatException, which the catch below reports as
                        // 7019.
                        int intSistemaOperacionId = int.Parse(Convert.ToString(_objClientSistemaOperacionNeg.ObtenerISistemaOperacionId(objSistemaOperacion)));
                        objSistemaOperacion.ISistemaOperacionId = intSistemaOperacionId;

                        string jsonRequestNotification = strPinGenerado;
                        // QR path. The encrypted validation request is turned into a QR by
                        // GenerarQR. ArmarMensajeNotificacion then chooses the content: for SMS,
                        // the configured text plus a URL carrying ClienteId and the encrypted PIN;
                        // for SMTP, the QR content itself.
                        if (intTipoGeneracion == 2)
                        {
                            GpinClienteQRNeg objGpinClienteQRNeg = new GpinClienteQRNeg();
                            GpinConfiguracionQR objGConfiguracionQR = _objConfiguracionQR.GPIN_ConfiguracionQR_Consultar(Convert.ToInt32(objSistemaOperacion.ISistemaOperacionId));
                            var jsonQR = ArmarRequestValidacionPin(objClientePin, strPinGenerado);
                            strGenerateQR = objGpinClienteQRNeg.GenerarQR(objGConfiguracionQR, jsonQR);
                            jsonRequestNotification = ArmarMensajeNotificacion(objGpinMedioEnvio.VchNombreMedioEnvio, objGConfiguracionQR, UrlNotificacionQR(objClientePin), strGenerateQR);
                        }
                        // EnviarNotificacion returns JSON text in every case it handles: either
                        // the service response or a serialized GpinNotificationResult holding the
                        // exception message. Both are read here as isValid and message. The medio
                        // name is trimmed for this call, but it is passed untrimmed to
                        // ArmarMensajeNotificacion above.
                        objNotificationResult = JsonConvert.DeserializeObject<GpinNotificationResult>(EnviarNotificacion(strGuidTraceParent, objGpinMedioEnvio.VchNombreMedioEnvio.Trim(), objClientePin, jsonRequestNotification, intTipoGeneracion));
                        if (objNotificationResult.isValid)
                        {
                            // After a successful send the caller receives message 7062 instead of
                            // the PIN, so the PIN travels only through the notification.
                            strPinSend = _objComponenteValidacionesResponseResult.AgregarMensajeDinamico("7062", "");
                        }
                    }
                    else
                    {
                        // When no notification is configured, the plain PIN is returned in
                        // MensajeResult and the send is treated as successful.
                        strPinSend = strPinGenerado;
                        objNotificationResult.isValid = true;
                    }

                    if (objNotificationResult.isValid)
                    {
                        // Built from the request so that ActualizarEstadoPin can set earlier PINs
                        // of this client, sistema and operación to INACTIVO. The call runs before
                        // IngresarReporte, so it can only affect records that existed before this
                        // request.
                        GpinClienteValidarPin objGpinClienteValidarPin = new GpinClienteValidarPin()
                        {
                            ClienteId = objClientePin.ClienteId,
                            SistemaId = (long)objClientePin.SistemaId,
                            OperacionId = (long)objClientePin.OperacionId,
                            Imei = objClientePin.Imei,
                            vchUsuario = objClientePin.vchUsuario,
                            ListadoPropiedades = objClientePin.ListadoPropiedades
                        };

                        GpinEstadoPin objGpinEstadoPinRequest = _objClientEstadoPiNeg.ObtenerEstadosPinxNombre("INACTIVO");
                        objGpinClienteValidarPin.EstadoId = objGpinEstadoPinRequest.IEstadoPinId;


                        _objClienteneg.ActualizarEstadoPin(objGpinClienteValidarPin, blnCountObligatorias);

                        GpinSistemaOperacion requestSistemaOperacion = new GpinSistemaOperacion()
                        {
                            ISistemaId = objClientePin.SistemaId == null ? 0 : objClientePin.SistemaId,
                            IOperacionId = objClientePin.OperacionId == null ? 0 : objClientePin.OperacionId,
                            IEstadoSistemaOperacion = 1
                        };

                        // Exactly one expiry rule is stored with the report: a number of attempts
                        // when the sistema-operación counts attempts, otherwise a lifetime in
                        // minutes. ValidarPin later branches on the same choice through
                        // EsPorNumeroIntentosClientePin.
                        if (_objClientSistemaOperacionNeg.EsPorNumeroIntentosSistemaOperacion(requestSistemaOperacion))
                        {
                            objClientePin.NumeroIntentosExpiracion = _objClientSistemaOperacionNeg.ObtenerNumeroIntentosSistemaOperacion(requestSistemaOperacion);
                        }
                        else
                        {
                            objClientePin.TiempoMinutosExpiracion = _objClientSistemaOperacionNeg.ObtenerTiempoExpiracionSistemaOperacion(requestSistemaOperacion);
                        }

                        // The returned report id links the properties and the QR image to this
                        // PIN, and it also appears in message 7056.
                        long returnIdReporte = _objClienteneg.IngresarReporte(objClientePin);


                        if (objClientePin.ListadoPropiedades != null)
                        {
                            _objClienteneg.IngresarReportePropiedades(objClientePin, returnIdReporte, blnCountObligatorias);

                        }

                        // The non-short-circuit & still evaluates both booleans here. The QR image
                        // is stored only when it was actually generated, which requires both QR
                        // mode and the notification branch.
                        if (intTipoGeneracion == 2 & blnEnviarNotificacion)
                        {
                            _objConfiguracionQR.IngresarReporteQR(returnIdReporte, strGenerateQR);
                        }

                        objRespuestaGenerarPin.EsValido = true;
                        // The conditional operator binds more loosely than &&, so the test is
                        // (ValidarEnvioConsecutivo && blnEnviarNotificacion). Example: with
                        // consecutive sending on and report id 5021, the result is the 7056 text
                        // built with "5021". Otherwise it is strPinSend, which is the 7062 text or
                        // the plain PIN.
                        objRespuestaGenerarPin.MensajeResult = _objClientSistemaOperacionNeg.ValidarEnvioConsecutivo(objSistemaOperacion) && blnEnviarNotificacion == true ? _objComponenteValidacionesResponseResult.AgregarMensajeDinamico("7056", Convert.ToString(returnIdReporte)) : strPinSend;
                    }
                    else
                    {
                        GpinLogError LogEntityNotification = new GpinLogError();
                        LogEntityNotification.Usuario = objClientePin.vchUsuario;
                        LogEntityNotification.Metodo = System.Reflection.MethodBase.GetCurrentMethod().Name;
                        // The stored error text is cut to its first 499 characters. Shorter
                        // messages are kept whole.
                        LogEntityNotification.MensajeError = objNotificationResult.message.Length >= 499 ? objNotificationResult.message.Substring(0, 499) : objNotificationResult.message;
                        LogEntityNotification.FechadeCreacion = DateTime.Now;
                        _objLogErrores.InsertarLogErrores(LogEntityNotification);

                        _objComponenteValidacionesResponseResult.AgregarMensajeValidacion("7018");

                        objRespuestaGenerarPin.EsValido = false;
                        // For messages of 499 characters or more, the first line is split on ':'
                        // and the third piece is kept. Example: "Error:Servicio:Destino
                        // inválido\n…" gives "Destino inválido". A first line with fewer than two
                        // colons throws IndexOutOfRangeException, which the outer catch handles.
                        string responseParser = objNotificationResult.message.Length >= 499 ?
                            objNotificationResult.message.Split("\n".ToCharArray())[0].Split(":".ToCharArray())[2]
                            : objNotificationResult.message;
                        objRespuestaGenerarPin.MensajeResult = responseParser;
                        objRespuestaGenerarPin.ListExcepcionResult = _objComponenteValidacionesResponseResult.ListExcepcionResult;
                    }
                }
                catch (Exception ex)
                {
                    objRespuestaGenerarPin.EsValido = false;

                    // Classifies the exception only if no code is present yet. A code already
                    // added before throwing, such as 7070 from EncriptarRequestQR, is kept as the
                    // reported cause.
                    if (_objComponenteValidacionesResponseResult.ListExcepcionResult == null || !_objComponenteValidacionesResponseResult.ListExcepcionResult.Any())
                    {
                        // Messages whose text before the first ':' is "CapaDatos" (for example
                        // "CapaDatos:: Error…") or whose text before the first '-' is "ORA" (for
                        // example "ORA-00001: …") count as data-layer errors and get 7064.
                        // Everything else gets 7019.
                        string strCapaErrprAplicacion = ex.Message.Split(":".ToCharArray())[0];
                        string ORA = ex.Message.Split("-".ToCharArray())[0];

                        if (strCapaErrprAplicacion == "CapaDatos" || ORA == "ORA")
                        {
                            _objComponenteValidacionesResponseResult.AgregarMensajeValidacion("7064");
                        }
                        else
                        {
                            _objComponenteValidacionesResponseResult.AgregarMensajeValidacion("7019");

                        }
                    }

                    // The exception message is passed to Bitacora.Escribir with LogGenerarPin.log
                    // under the application's physical path, and it is also inserted through
                    // InsertarLogErrores below. The same pattern is repeated in every catch block
                    // of this class.
                    Bitacora.Escribir(HostingEnvironment.ApplicationPhysicalPath + @"LogGenerarPin.log", ex.Message);
                    objRespuestaGenerarPin.ListExcepcionResult = _objComponenteValidacionesResponseResult.ListExcepcionResult;

                    GpinLogError LogEntity = new GpinLogError();
                    LogEntity.Usuario = objClientePin.vchUsuario;
                    LogEntity.Metodo = System.Reflection.MethodBase.GetCurrentMethod().Name;
                    LogEntity.MensajeError = ex.Message;
                    LogEntity.FechadeCreacion = DateTime.Now;
                    _objLogErrores.InsertarLogErrores(LogEntity);
                }
            }
            else
            {
                objRespuestaGenerarPin.EsValido = false;
                objRespuestaGenerarPin.MensajeResult = "NoEsValido";
                objRespuestaGenerarPin.ListExcepcionResult = _objComponenteValidacionesResponseResult.ListExcepcionResult;
            }
            return objRespuestaGenerarPin;
        }

        /// <summary>
        /// Builds a PIN whose length comes from the sistema-operación configuration. It uses the
        /// digit set when the PIN is numeric, and the uppercase letters plus digits (36 symbols)
        /// otherwise. Each character is chosen from four bytes of RNGCryptoServiceProvider output.
        /// </summary>
        public string FabricarPin(GpinClientePin objCliente)
        {
            string strCaracteres = string.Empty;

            GpinSistemaOperacion requestSistemaOperacion = new GpinSistemaOperacion()
            {
                ISistemaId = objCliente.SistemaId,
                IOperacionId = objCliente.OperacionId,
                IEstadoSistemaOperacion = 1
            };

            long lngLongitudPin = _objClientSistemaOperacionNeg.ObtenerILongitudPin(requestSistemaOperacion);

            if (_objClientSistemaOperacionNeg.ValidarEsPinNumerico(requestSistemaOperacion))
            {
                strCaracteres = "1234567890";
            }
            else
            {
                strCaracteres = "ABCDEFGHIJKLMNOPQRSTUVWXYZ" + "1234567890";
            }


            StringBuilder sb = new StringBuilder();

            using (RNGCryptoServiceProvider rand = new RNGCryptoServiceProvider())
            {
                byte[] buffer = new byte[4];
                // The post-decrement condition runs the body exactly lngLongitudPin times. A
                // length of 0 or less gives an empty string.
                while (0 < lngLongitudPin--)
                {
                    rand.GetBytes(buffer);
                    // The four bytes are read as a UInt32 and reduced modulo the alphabet size.
                    // Example: 4294967295 % 10 = 5 selects "1234567890"[5] = '6'. With the
                    // 36-symbol set, a value of 37 gives index 1, which is 'B'.
                    sb.Append(strCaracteres[(int)(BitConverter.ToUInt32(buffer, 0) % (uint)strCaracteres.Length)]);
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// True when every character is a letter. Enumerable.All is true over no elements, so an
        /// empty string also returns true.
        /// </summary>
        public bool ValidarSoloLetras(string strPinGenerado)
        {
            return strPinGenerado.All(Char.IsLetter);
        }

        /// <summary>
        /// Char.IsNumber accepts any Unicode numeric character, not only 0–9, and an empty string
        /// returns true.
        /// </summary>
        public bool ValidarSoloNumeros(string strPinGenerado)
        {
            return strPinGenerado.All(Char.IsNumber);
        }

        /// <summary>
        /// Returns true when some letter or digit occurs more than once, ignoring case and skipping
        /// every other character. Example: "a1A2" uppercases to "A1A2", 'A' is counted twice, and
        /// the result is true. A string with no repeats, or an empty one, gives false.
        /// </summary>
        public bool validarCaracteresRepetidos(string strPinGenerado)
        {
            bool blnValido = false;

            var letterGroups = strPinGenerado
                .ToUpper()
                .ToCharArray()
                .Where(c => Char.IsLetterOrDigit(c))
                .GroupBy(a => a)
                .Select(g =>
                    new
                    {
                        Letter = g.Key,
                        Repeticiones = g.Count()
                    }
                );

            foreach (var letter in letterGroups)
            {
                if (letter.Repeticiones > 1)
                {
                    blnValido = true;
                    break;
                }
            }

            return blnValido;
        }

        /// <summary>
        /// Encrypts with RijndaelManaged defaults (128-bit block, CBC, PKCS7 padding). The key is
        /// the ASCII bytes of the LLAVEENCRIPTACIONPIN setting and the IV is fixed. The result is
        /// deterministic, which GenerarPin's uniqueness check and ValidarPin's comparison depend
        /// on. The key must be 16, 24 or 32 bytes, or CreateEncryptor throws.
        /// </summary>
        public string EncriptarDatos(string strPinGenerado)
        {
            byte[] key = Encoding.ASCII.GetBytes(System.Configuration.ConfigurationManager.AppSettings["LLAVEENCRIPTACIONPIN"]);
            byte[] IV = Encoding.ASCII.GetBytes("@1B2c3D4e5F6g7H8");
            // Encoding.ASCII replaces every character outside ASCII with '?', so two inputs that
            // differ only in such characters encrypt to the same value.
            byte[] toEncryptArray = Encoding.ASCII.GetBytes(strPinGenerado);

            RijndaelManaged rDel = new RijndaelManaged();

            byte[] mArrayEnryp;
            using (MemoryStream mStream = new MemoryStream(toEncryptArray.Length))
            {
                using (CryptoStream cStream = new CryptoStream(mStream, rDel.CreateEncryptor(key, IV), CryptoStreamMode.Write))
                {
                    cStream.Write(toEncryptArray, 0, toEncryptArray.Length);
                    // FlushFinalBlock writes the padded last block. Without it, ToArray would miss
                    // the final block. Example: a 6-character PIN pads to one 16-byte block, which
                    // becomes 24 Base64 characters.
                    cStream.FlushFinalBlock();
                    cStream.Close();
                }
                mArrayEnryp = mStream.ToArray();
            }
            return Convert.ToBase64String(mArrayEnryp);
        }

        /// <summary>
        /// Same transformation as the one-argument overload, but with a key supplied by the caller.
        /// EncriptarRequestQR uses it with the per-system security key.
        /// </summary>
        public string EncriptarDatos(string strRequest, string strLlave)
        {
            byte[] key = Encoding.ASCII.GetBytes(strLlave);
            byte[] IV = Encoding.ASCII.GetBytes("@1B2c3D4e5F6g7H8");
            byte[] toEncryptArray = Encoding.ASCII.GetBytes(strRequest);

            RijndaelManaged rDel = new RijndaelManaged();

            byte[] mArrayEnryp;
            using (MemoryStream mStream = new MemoryStream(toEncryptArray.Length))
            {
                using (CryptoStream cStream = new CryptoStream(mStream, rDel.CreateEncryptor(key, IV), CryptoStreamMode.Write))
                {
                    cStream.Write(toEncryptArray, 0, toEncryptArray.Length);
                    cStream.FlushFinalBlock();
                    cStream.Close();
                }
                mArrayEnryp = mStream.ToArray();
            }
            return Convert.ToBase64String(mArrayEnryp);
        }

        /// <summary>
        /// Reverses EncriptarDatos with the LLAVEENCRIPTACIONPIN key and the fixed IV. Input that
        /// is not Base64 throws FormatException, and a wrong key or corrupted data usually throws
        /// CryptographicException on the padding. StreamReader is allowed to detect a byte-order
        /// mark and otherwise reads UTF-8.
        /// </summary>
        public string DesencriptarDatos(string strPinGenerado)
        {
            byte[] key = Encoding.ASCII.GetBytes(System.Configuration.ConfigurationManager.AppSettings["LLAVEENCRIPTACIONPIN"]);
            byte[] IV = Encoding.ASCII.GetBytes("@1B2c3D4e5F6g7H8");
            byte[] byteDatos = Convert.FromBase64String(strPinGenerado);

            string strDatos = string.Empty;

            RijndaelManaged rDel = new RijndaelManaged();

            using (MemoryStream mStream = new MemoryStream(byteDatos))
            {
                using (CryptoStream cStream = new CryptoStream(mStream, rDel.CreateDecryptor(key, IV), CryptoStreamMode.Read))
                {
                    using (var reader = new StreamReader(cStream, true))
                    {
                        strDatos = reader.ReadToEnd();
                    }
                }
            }
            return strDatos;
        }

        /// <summary>
        /// Counterpart of the two-argument EncriptarDatos. DesencriptarRequestQR calls it with the
        /// key looked up from the IdSistema carried inside the QR payload.
        /// </summary>
        public string DesencriptarDatos(string strRequest, string strLlave)
        {
            byte[] key = Encoding.ASCII.GetBytes(strLlave);
            byte[] IV = Encoding.ASCII.GetBytes("@1B2c3D4e5F6g7H8");
            byte[] byteDatos = Convert.FromBase64String(strRequest);

            string strDatos = string.Empty;

            RijndaelManaged rDel = new RijndaelManaged();

            using (MemoryStream mStream = new MemoryStream(byteDatos))
            {
                using (CryptoStream cStream = new CryptoStream(mStream, rDel.CreateDecryptor(key, IV), CryptoStreamMode.Read))
                {
                    using (var reader = new StreamReader(cStream, true))
                    {
                        strDatos = reader.ReadToEnd();
                    }
                }
            }
            return strDatos;
        }

        /// <summary>
        /// Delegates to ValidarPinGenerado. GenerarPin treats a result of 0 as "this ciphertext is
        /// not yet stored for the client".
        /// </summary>
        public int ValidarExistenciaPIN(string strClienteId, string strPin)
        {
            return _objClienteneg.ValidarPinGenerado(strClienteId, strPin);
        }

        /// <summary>
        /// Checks a submitted PIN against the client's stored PIN, under either an attempt count or
        /// an expiry time. A match sets the state to CONFIRMADO. A mismatch adds an attempt (7043),
        /// and when attempts run out or time has expired the PIN is set to INACTIVO (7042 or 7044).
        /// Validation codes block the whole check, and exceptions give 7022 when no code is present
        /// yet.
        /// </summary>
        public GpinResponseResult ValidarPin(GpinClienteValidarPin objClienteValidarPin)
        {
            GpinResponseResult objRespuestaValidarPin = new GpinResponseResult();

            ValidarDatosEntradaValidarPINCliente(objClienteValidarPin);

            if (_objComponenteValidacionesResponseResult.ListExcepcionResult == null || !_objComponenteValidacionesResponseResult.ListExcepcionResult.Any())
            {
                try
                {
                    // The submitted plain PIN is replaced by its ciphertext on the request object,
                    // so every later lookup and update, and ValidarQR afterwards, see the
                    // encrypted value.
                    string strPinEncriptado = EncriptarDatos(objClienteValidarPin.Pin);
                    objClienteValidarPin.Pin = strPinEncriptado;
                    // When this count is zero, the else branch only distinguishes an
                    // already-validated PIN (7063) from an unknown one (7043).
                    if (_objClienteneg.ValidarExistenciaPinCliente(objClienteValidarPin) > 0)
                    {
                        if (_objClienteneg.EsPorNumeroIntentosClientePin(objClienteValidarPin, blnCountObligatorias))
                        {
                                // Attempt mode. A result of 0 means the ciphertext did not match,
                                // so one attempt is added before checking whether the limit has
                                // been passed.
                                if (_objClienteneg.ValidarExistenciaClientePinxIntentos(objClienteValidarPin, strPinEncriptado, blnCountObligatorias) == 0)
                                {
                                    _objClienteneg.SumarIntento(objClienteValidarPin);
                                    if (_objClienteneg.ValidarNumeroIntentosExcedidosPin(objClienteValidarPin, blnCountObligatorias))
                                    {
                                        objRespuestaValidarPin.EsValido = false;
                                        _objComponenteValidacionesResponseResult.AgregarMensajeValidacion("7042");
                                        objRespuestaValidarPin.MensajeResult = "NoEsValido";
                                        objRespuestaValidarPin.ListExcepcionResult = _objComponenteValidacionesResponseResult.ListExcepcionResult;
                                        var objGpinEstadoPin = _objClientEstadoPiNeg.ObtenerEstadosPinxNombre("INACTIVO");
                                        objClienteValidarPin.EstadoId = objGpinEstadoPin.IEstadoPinId;
                                        // The Pin is cleared before this inactivating update. The
                                        // CONFIRMADO updates below keep the encrypted PIN on the
                                        // request.
                                        objClienteValidarPin.Pin = null;
                                        _objClienteneg.ActualizarEstadoPin(objClienteValidarPin, blnCountObligatorias);
                                    }
                                    else
                                    {
                                        objRespuestaValidarPin.EsValido = false;
                                        _objComponenteValidacionesResponseResult.AgregarMensajeValidacion("7043");
                                        objRespuestaValidarPin.MensajeResult = "NoEsValido";
                                        objRespuestaValidarPin.ListExcepcionResult = _objComponenteValidacionesResponseResult.ListExcepcionResult;
                                        
                                    }
                                }
                                else
                                {
                                    var objGpinEstadoPin = _objClientEstadoPiNeg.ObtenerEstadosPinxNombre("CONFIRMADO");
                                    objClienteValidarPin.EstadoId = objGpinEstadoPin.IEstadoPinId;
                                    _objClienteneg.ActualizarEstadoPin(objClienteValidarPin, blnCountObligatorias);

                                    objRespuestaValidarPin.EsValido = true;
                                    objRespuestaValidarPin.MensajeResult = _objGpinResponseResultNeg.AgregarMensajeDinamico("7045","");

                                }
                            }else
                             if (_objClienteneg.ValidarExistenciaClientePinxTiempo(objClienteValidarPin, strPinEncriptado, blnCountObligatorias) > 0)
                        {
                            if (_objClienteneg.ValidarFechaExpiracionPorPin(objClienteValidarPin, strPinEncriptado, blnCountObligatorias))
                            {
                                objRespuestaValidarPin.EsValido = false;
                                _objComponenteValidacionesResponseResult.AgregarMensajeValidacion("7044");
                                objRespuestaValidarPin.MensajeResult = "NoEsValido";
                                objRespuestaValidarPin.ListExcepcionResult = _objComponenteValidacionesResponseResult.ListExcepcionResult;
                                var objGpinEstadoPin = _objClientEstadoPiNeg.ObtenerEstadosPinxNombre("INACTIVO");
                                objClienteValidarPin.EstadoId = objGpinEstadoPin.IEstadoPinId;
                                _objClienteneg.ActualizarEstadoPin(objClienteValidarPin, blnCountObligatorias);
                            }
                            else
                            {
                                var objGpinEstadoPin = _objClientEstadoPiNeg.ObtenerEstadosPinxNombre("CONFIRMADO");
                                objClienteValidarPin.EstadoId = objGpinEstadoPin.IEstadoPinId;
                                _objClienteneg.ActualizarEstadoPin(objClienteValidarPin, blnCountObligatorias);

                                objRespuestaValidarPin.EsValido = true;
                                // Only this success branch also adds 7045 to the accumulator. The
                                // attempt-mode success branch sets only MensajeResult.
                                _objComponenteValidacionesResponseResult.AgregarMensajeValidacion("7045");
                                objRespuestaValidarPin.MensajeResult = _objGpinResponseResultNeg.AgregarMensajeDinamico("7045","");
                            }
                        }
                        else
                        {
                            // A non-matching PIN in time mode also adds an attempt, even though
                            // expiry here is decided by time.
                            _objClienteneg.SumarIntento(objClienteValidarPin);
                            objRespuestaValidarPin.EsValido = false;
                            _objComponenteValidacionesResponseResult.AgregarMensajeValidacion("7043");
                            objRespuestaValidarPin.MensajeResult = "NoEsValido";
                            objRespuestaValidarPin.ListExcepcionResult = _objComponenteValidacionesResponseResult.ListExcepcionResult;
                        }
                    }
                    else
                    {
                        if (_objClienteneg.ValidarPinValidadoCliente(objClienteValidarPin) > 0)
                        {
                            objRespuestaValidarPin.EsValido = false;
                            objRespuestaValidarPin.MensajeResult = _objGpinResponseResultNeg.AgregarMensajeDinamico("7063","");
                        }
                        else
                        {
                            objRespuestaValidarPin.EsValido = false;
                            _objComponenteValidacionesResponseResult.AgregarMensajeValidacion("7043");
                            objRespuestaValidarPin.MensajeResult = "NoEsValido";
                            objRespuestaValidarPin.ListExcepcionResult = _objComponenteValidacionesResponseResult.ListExcepcionResult;

                        }
                    }
                }
                catch (Exception ex)
                {
                    objRespuestaValidarPin.EsValido = false;

                    // Adds the generic 7022 only when no earlier code explains the failure.
                    if (_objComponenteValidacionesResponseResult.ListExcepcionResult == null || !_objComponenteValidacionesResponseResult.ListExcepcionResult.Any())
                    {
                        _objComponenteValidacionesResponseResult.AgregarMensajeValidacion("7022");
                    }

                    Bitacora.Escribir(HostingEnvironment.ApplicationPhysicalPath + @"LogGenerarPin.log", ex.Message);
                    objRespuestaValidarPin.ListExcepcionResult = _objComponenteValidacionesResponseResult.ListExcepcionResult;

                    GpinLogError LogEntity = new GpinLogError();
                    LogEntity.Usuario = objClienteValidarPin.vchUsuario;
                    LogEntity.Metodo = System.Reflection.MethodBase.GetCurrentMethod().Name;
                    LogEntity.MensajeError = ex.Message;
                    LogEntity.FechadeCreacion = DateTime.Now;
                    _objLogErrores.InsertarLogErrores(LogEntity);
                }
            }
            else
            {
                objRespuestaValidarPin.EsValido = false;
                objRespuestaValidarPin.MensajeResult = "NoEsValido";
                objRespuestaValidarPin.ListExcepcionResult = _objComponenteValidacionesResponseResult.ListExcepcionResult;               
            }

            return objRespuestaValidarPin;
        }

        /// <summary>
        /// Builds a JSON envelope (header with control values from a stored parameter, plus a
        /// message that is itself a JSON string), sends it by HTTP PUT to the EMAILNOTIFICACION
        /// URL, and returns the response body. Exceptions inside the try become a serialized
        /// GpinNotificationResult with isValid false. The subject and template lookups run before
        /// the try, so their exceptions reach GenerarPin's catch instead.
        /// </summary>
        public string EnviarNotificacion(string strGuidTraceParent, string strMedioEnvio, GpinClientePin objClientePin, string strContent, int intTipoGeneracion)
        {
            GpinConfiguracionNeg objConfiguracionNeg = new GpinConfiguracionNeg();
            // StackFrame().GetMethod() resolves to this method, and its name labels each trace
            // entry as "CapaServicio::EnviarNotificacion".
            MethodBase metodo = new StackFrame().GetMethod();
            GpinSistemaOperacion objGpinSistemaOperacion = new GpinSistemaOperacion();
            objGpinSistemaOperacion.ISistemaId = objClientePin.SistemaId;
            objGpinSistemaOperacion.IOperacionId = objClientePin.OperacionId;
            objGpinSistemaOperacion.IEstadoSistemaOperacion = 1;
            // A GUID without dashes (32 hex characters) identifies this call's request, response
            // and error trace entries under the caller's strGuidTraceParent.
            string strGuid = Guid.NewGuid().ToString().Replace("-","");

            string strAsunto = _objClientSistemaOperacionNeg.ObtenerSubject(objGpinSistemaOperacion);
            // The medio name must equal "SMTP" exactly to use the mail template. Any other name
            // uses the SMS template.
            string strPlantilla = strMedioEnvio == "SMTP" ? _objClientSistemaOperacionNeg.ObtenerPlantillaSmtp(objGpinSistemaOperacion) : _objClientSistemaOperacionNeg.ObtenerPlantillaSms(objGpinSistemaOperacion);
            string strResultado = string.Empty;

            try
            {
                HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(System.Configuration.ConfigurationManager.AppSettings["EMAILNOTIFICACION"].ToString());
                httpWebRequest.ContentType = "application/json";
                httpWebRequest.Method = "PUT";
                // Each setting is read with ToString(), so a missing key throws
                // NullReferenceException inside the try and ends as an invalid notification
                // result.
                string userNotification = System.Configuration.ConfigurationManager.AppSettings["USUARIONOTIFICACION"].ToString();
                string passwordNotification = System.Configuration.ConfigurationManager.AppSettings["PASSWORDNOTIFICACION"].ToString();
                string profileIdSMTP = System.Configuration.ConfigurationManager.AppSettings["PROFILEIDSMTP"].ToString();
                string profileIdSMS = System.Configuration.ConfigurationManager.AppSettings["PROFILEIDSMS"].ToString();
                string profileIdQr = profileIdSMTP + "\\\", \\\"" + profileIdSMS;
                string communicationOrigin = System.Configuration.ConfigurationManager.AppSettings["COMMUNICATIONORIGIN"].ToString();

                // The profileId and communicationOrigin values come from the request properties,
                // with names compared case-insensitively. If either property is missing,
                // FirstOrDefault yields null and reading Valor throws, which is caught below.
                // validaPropiedadesDinamicas reports these absences earlier as 7050 or 7067.
                string profileIdPin = objClientePin.ListadoPropiedades.FirstOrDefault(propiedad => propiedad.Nombre.ToUpper() == "PROFILEID").Valor;
                string communicationOriginPin = objClientePin.ListadoPropiedades.FirstOrDefault(propiedad => propiedad.Nombre.ToUpper() == "COMMUNICATIONORIGIN").Valor;


                // The stored parameter is JSON whose CONTROL* fields fill the header.
                // Value<string> gives null for an absent field, which concatenates as an empty
                // string.
                string jsonRequestNotification = objConfiguracionNeg.GetParameter((int)ParametersEnum.PARAMETERNOTIFICACION);
                JObject joRequestNotification = (JObject)JsonConvert.DeserializeObject(jsonRequestNotification);

                string strCommunication = _objClientSistemaOperacionNeg.ObtenerCommunicationtype(objGpinSistemaOperacion);
                // Produces the variableMap entries: "$PIN" set to strContent, followed by every
                // template property configured for the sistema-operación.
                string concatenatedPlantillaProperty = ConcatenarPropiedadesPlantilla(objGpinSistemaOperacion, objClientePin, strContent);
                using (var streamWriter = new StreamWriter(httpWebRequest.GetRequestStream()))
                {
                    // The header is plain JSON, and requestDate uses the round-trip "o" format.
                    // The inner message is written with escaped quotes so it travels as one
                    // string. In QR mode with MedioEnvioId 2, the content is "PinQR" with
                    // strContent attached as an inline image. In QR mode with MedioEnvioId 1, it
                    // is "PinShorter" with strContent as $TOSHORTURL, '/' written as "\/".
                    // Otherwise it is the template with the property map.
                    string json = "{\t\"headerRequest\": {\t\t\"transactionId\": \"" + joRequestNotification.Value<string>("CONTROLTRANSACTIONID")
                        + "\",    \t\"system\": \"" + joRequestNotification.Value<string>("CONTROLSYSTEM")
                        + "\",\t\t\"user\": \"" + joRequestNotification.Value<string>("CONTROLUSER")
                        + "\",\t\t\"password\": \"" + joRequestNotification.Value<string>("CONTROLPASSWORD")
                        + "\",\t\t\"requestDate\": \"" + DateTime.Now.ToString("o")
                        + "\",\t\t\"ipApplication\": \"" + joRequestNotification.Value<string>("CONTROLIPAPPLICATION")
                        + "\",\t\t\"traceabilityId\": \"" + joRequestNotification.Value<string>("CONTROLTRACEABILITYID")
                        + "\"\t},\t\"message\": \"{   \\\"pushType\\\": \\\"SINGLE\\\",  \\\"typeCostumer\\\": \\\"MULTIPLAY\\\",  \\\"messageBox\\\": [     {       \\\"messageChannel\\\": \\\"" + strMedioEnvio
                        + "\\\",     \\\"messageBox\\\": [         {           \\\"customerId\\\": \\\"" + EscaparValorMensaje(objClientePin.ClienteId)
                        + "\\\",          \\\"customerBox\\\": \\\"" + EscaparValorMensaje(objClientePin.vchDatoMedioEnvio)
                        + "\\\"         }       ]     }   ],   \\\"profileId\\\": [     \\\"" + EscaparValorMensaje(profileIdPin)
                        + "\\\"    ],   \\\"communicationType\\\": [     \\\"" + strCommunication
                        + "\\\"   ],   \\\"communicationOrigin\\\": \\\"" + EscaparValorMensaje(communicationOriginPin)
                        + "\\\",   \\\"deliveryReceipts\\\": \\\"NO\\\",   \\\"contentType\\\": \\\"CONTENTID\\\",   \\\"messageContent\\\": \\\""
                        + (intTipoGeneracion == 2 & objClientePin.MedioEnvioId == 2 ? "PinQR\\\",   \\\"attach\\\":[{\\\"name\\\":\\\""
                            + "image001.png"
                        + "\\\",\\\"type\\\":\\\""
                            + "INLINEIMG"
                        + "\\\",\\\"encode\\\":"
                            + "null,\\\"content\\\":\\\"" + strContent + "\\\"}],"
                        : intTipoGeneracion == 2 & objClientePin.MedioEnvioId == 1 ? "PinShorter\\\", "
                        : strPlantilla + "\\\", ")
                        + "  \\\"subject\\\": \\\"" + strAsunto
                        + "\\\" ,  \\\"variableMap\\\":{ "
                        + (intTipoGeneracion == 2 & objClientePin.MedioEnvioId == 1 ? "\\\"$TOSHORTURL\\\": \\\"" + strContent.Replace("/", @"\/") + "\\\" }" : concatenatedPlantillaProperty + " }")
                        + "}\"}";
                    string jsonOper = json;

                    // Builds a trace-only copy in which the "$PIN" value is replaced by
                    // objClientePin.Pin, which GenerarPin has already set to the ciphertext. The
                    // search starts at index strContent.Length, and the removed span is the
                    // marker, the value and one more character. If the marker is not found,
                    // Substring throws and the request is never written. The QR SMS body has no
                    // $PIN entry and is skipped.
                    jsonOper = (intTipoGeneracion == 2 & objClientePin.MedioEnvioId == 1) ? jsonOper : jsonOper.Replace(jsonOper.Substring(jsonOper.IndexOf("\\\"$PIN\\\": \\\"", strContent.Length), "\\\"$PIN\\\": \\\"".Length + strContent.Length + 1), "\\\"$PIN\\\": \\\"" + objClientePin.Pin);
                    // Only the traced copy has the control password replaced by "****". The body
                    // actually sent is the original json.
                    jsonOper = jsonOper.Replace("\"password\": \"" + joRequestNotification.Value<string>("CONTROLPASSWORD") + "\"", "\"password\": \"****\"");
                    _objGpinTraceabilityNeg.InsertTraceabilityNg(strGuidTraceParent, strGuid, Convert.ToInt32(eLevelTraceability.Details), "CapaServicio::" + metodo.Name, eTypeTraceability.request.ToString(), "000", jsonOper);

                    // Writes the unmasked json, not jsonOper, so the service receives the plain
                    // content and the real control values.
                    streamWriter.Write(json);
                    streamWriter.Flush();
                    streamWriter.Close();
                }

                // GetResponse throws a WebException for error status codes, so non-success answers
                // arrive here as exception messages rather than as response bodies.
                using (var streamReader = new StreamReader(((HttpWebResponse)httpWebRequest.GetResponse()).GetResponseStream()))
                {
                    strResultado = streamReader.ReadToEnd();
                }
                // The body is stored JSON-serialized as a string in the trace, and it is returned
                // unchanged. GenerarPin expects it to deserialize to isValid and message.
                _objGpinTraceabilityNeg.InsertTraceabilityNg(strGuidTraceParent, strGuid, Convert.ToInt32(eLevelTraceability.Details), "CapaServicio::" + metodo.Name, eTypeTraceability.response.ToString(), "000", JsonConvert.SerializeObject(strResultado));
            }
            catch (Exception ex)
            {
                // Turns any failure in building, sending or reading into the same shape the
                // service returns, so GenerarPin can read isValid and message without its own
                // exception path.
                var jsonResult = new GpinNotificationResult();
                _objGpinTraceabilityNeg.InsertTraceabilityNg(strGuidTraceParent, strGuid, Convert.ToInt32(eLevelTraceability.Errors), "CapaServicio::" + metodo.Name, eTypeTraceability.error.ToString(), "000", JsonConvert.SerializeObject(ex.Message));
                jsonResult.isValid = false;
                jsonResult.message = ex.Message;

                strResultado = JsonConvert.SerializeObject(jsonResult);
            }

            return strResultado;
        }
        /// <summary>
        /// Returns the inner variableMap text: first "$PIN" with strPin unescaped, then ",\"NAME\":
        /// \"value\"" for each template property of the sistema-operación. Example: PIN 482913 and
        /// a CODIGO property with value A1 give \"$PIN\": \"482913\",\"CODIGO\": \"A1\". A property
        /// absent from the request is sent as a single space.
        /// </summary>
        private string ConcatenarPropiedadesPlantilla(GpinSistemaOperacion objGpinSistemaOperacion, GpinClientePin objClientePin, string strPin)
        {
            string strConcatenado = string.Empty;

            // The sistema-operación id is looked up again here rather than taken from the caller,
            // and only the properties linked to its template are included.
            List<Propiedad> lstPlantillasxPropiedades = _objClientSistemaOperacionNeg.ObtenerPropiedadesPlantillas(new Propiedad
            {
                IdSistemaOperacion = Convert.ToInt32(_objClientSistemaOperacionNeg.ObtenerISistemaOperacionId(objGpinSistemaOperacion))
            });

            strConcatenado = "\\\"" + "$PIN" + "\\\": \\\"" + strPin + "\\\"";

            if (lstPlantillasxPropiedades != null)
            {


                foreach (var objPlantillaxPropiedad in lstPlantillasxPropiedades)
                {
                    GPinPropiedades objPropiedad = _objClientPropiedadesNeg.ValidarExistePropiedad(new GPinPropiedades
                    {
                        IIDPROPIEDADES = Convert.ToInt32(objPlantillaxPropiedad.IdPropiedad)
                    });

                    // Names are matched case-sensitively here, while EnviarNotificacion compares
                    // PROFILEID and COMMUNICATIONORIGIN without regard to case.
                    string strPropiedadValue = objClientePin.ListadoPropiedades.FirstOrDefault(x => x.Nombre == objPropiedad.VCHNOMBRE) == null
                        ? " " : objClientePin.ListadoPropiedades.FirstOrDefault(x => x.Nombre == objPropiedad.VCHNOMBRE).Valor;

                    strConcatenado = strConcatenado + ",\\\"" + objPropiedad.VCHNOMBRE + "\\\": \\\"" + EscaparValorMensaje(strPropiedadValue) + "\\\"";
                }
            }

            return strConcatenado;
        }

        /// <summary>
        /// Escapa un valor para el mensaje de la notificación: un JSON que viaja como cadena dentro de otro JSON.
        /// </summary>
        private static string EscaparValorMensaje(string strValor)
        {
            // The first JsonConvert.ToString quotes and escapes the value for the inner JSON.
            // After its quotes are removed, the second call escapes that text again for the outer
            // string. Example: a"b becomes a\"b and then a\\\"b. A null value is treated as an
            // empty string.
            string strMensaje = JsonConvert.ToString(strValor ?? string.Empty);
            string strCuerpo = JsonConvert.ToString(strMensaje.Substring(1, strMensaje.Length - 2));
            return strCuerpo.Substring(1, strCuerpo.Length - 2);
        }
        /// <summary>
        /// Adds every applicable validation code instead of stopping at the first, and it returns
        /// true whenever it does not throw. Its checks run in this order: identifiers and user
        /// lengths, then system, then numeric ranges. Operación and IMEI follow, then the medio
        /// format, then the sistema-operación combination and its block settings. Dynamic
        /// properties and the maximum-count and blocking rules come last.
        /// </summary>
        public bool ValidarDatosEntradaGenerarPin(GpinClientePin objClientePin)
        {
            long lngResultado = 0;


            try
            {

                // Null ids are looked up as 0, so the lookups run and report "not found" codes
                // alongside the null-field codes.
                GpinSistemaOperacion requestSistemaOperacion = new GpinSistemaOperacion()
                {
                    ISistemaId = objClientePin.SistemaId == null ? 0 : objClientePin.SistemaId,
                    IOperacionId = objClientePin.OperacionId == null ? 0 : objClientePin.OperacionId,
                    IEstadoSistemaOperacion = 1
                };

                ///Validación ClienteId 
                if (string.IsNullOrWhiteSpace(objClientePin.ClienteId))
                {
                    _objComponenteValidacionesResponseResult.AgregarMensajeValidacion("7001");
                }
                else
                {
                    // The limit applies to the trimmed value: 101 non-blank characters give 7028,
                    // while 100 characters plus surrounding spaces pass.
                    if (objClientePin.ClienteId.Trim().Length > 100)
                    {
                        _objComponenteValidacionesResponseResult.AgregarMensajeValidacion("7028");
                    }
                }

                ///Validación SistemaId 
                if (objClientePin.SistemaId == null)
                {
                    _objComponenteValidacionesResponseResult.AgregarMensajeValidacion("7002");
                }

                ///Validación OperacionId 
                if (objClientePin.OperacionId == null)
                {
                    _objComponenteValidacionesResponseResult.AgregarMensajeValidacion("7003");
                }

                // MedioEnvioId and vchDatoMedioEnvio are required only when this sistema-operación
                // sends a notification.
                bool blnEnviarNotificacion = _objClientSistemaOperacionNeg.ValidarEnvioNotificacion(requestSistemaOperacion);

                ///Validación MedioEnvioId 
                if (blnEnviarNotificacion)
                {
                    if (objClientePin.MedioEnvioId == null)
                    {
                        _objComponenteValidacionesResponseResult.AgregarMensajeValidacion("7004");
                    }

                    if (string.IsNullOrWhiteSpace(objClientePin.vchDatoMedioEnvio))
                    {
                        _objComponenteValidacionesResponseResult.AgregarMensajeValidacion("7005");
                    }

                }

                ///Validación vchUsuario 
                if (string.IsNullOrWhiteSpace(objClientePin.vchUsuario))
                {
                    _objComponenteValidacionesResponseResult.AgregarMensajeValidacion("7020");
                }
                else
                {
                    if (objClientePin.vchUsuario.Trim().Length > 100)
                    {
                        _objComponenteValidacionesResponseResult.AgregarMensajeValidacion("7032");
                    }
                }


                GpinSistema requestSistema = new GpinSistema()
                {
                    ISistemaId = objClientePin.SistemaId == null ? 0 : objClientePin.SistemaId,
                    IEstadoSistema = 1
                };

                //Validación ingreso sistema
                if (_objClientSistemasNeg.ObtenerSistemaxId(requestSistema) == null)
                {
                    _objComponenteValidacionesResponseResult.AgregarMensajeValidacion("7009");
                }

                //Validación tipo de operación devolución solicitud 
                ValidarRangosNumericosEntradaGenerarPin(objClientePin, blnEnviarNotificacion);

                GPinOperacion requestOperacion = new GPinOperacion()
                {
                    IOperacionId = objClientePin.OperacionId == null ? 0 : objClientePin.OperacionId,
                    IEstadoOperacion = 1
                };

                var objGPinOperacion = _objClientOperacionNeg.ObtenerOperacionxId(requestOperacion);

                //Validación ingreso operación
                if (objGPinOperacion == null)
                {
                    _objComponenteValidacionesResponseResult.AgregarMensajeValidacion("7010");
                }
                else
                {
                    // When the operation requires an IMEI, its text must parse as a 64-bit integer
                    // and be exactly 15 characters long. Example: "12345" parses but gives 7013,
                    // and "35-123" gives 7012.
                    if ((bool)objGPinOperacion.IRequiereImei)
                    {
                        if (objClientePin.Imei == null)
                        {
                            _objComponenteValidacionesResponseResult.AgregarMensajeValidacion("7011");
                        }
                        else
                        {
                            if (!long.TryParse(objClientePin.Imei.ToString(), out lngResultado))
                            {
                                _objComponenteValidacionesResponseResult.AgregarMensajeValidacion("7012");
                            }
                            else
                            {
                                if (objClientePin.Imei.ToString().Length != 15)
                                {
                                    _objComponenteValidacionesResponseResult.AgregarMensajeValidacion("7013");
                                }
                            }

                        }
                    }
                    else
                    {
                        // Changes the caller's request, so the stored report and any QR payload
                        // carry a null IMEI for operations that do not need one.
                        objClientePin.Imei = null; //El imei se envía null dado que la operación no requiere imei
                    }
                }

                //Validación ingreso medio envío
                GpinMedioEnvio objGpinMedioEnvio = new GpinMedioEnvio();
                objGpinMedioEnvio.IMedioEnvioId = objClientePin.MedioEnvioId == null ? 0 : objClientePin.MedioEnvioId;
                objGpinMedioEnvio.IEstadoMedioEnvio = 1;
                var objGpinMedioEnvioResultado = _objClientMedioEnvioNeg.ObtenerMedioEnvioxId(objGpinMedioEnvio);

                if (blnEnviarNotificacion)
                {
                    if (objGpinMedioEnvioResultado == null)
                    {
                        _objComponenteValidacionesResponseResult.AgregarMensajeValidacion("7014");
                    }
                    else
                    {
                        // The name is compared exactly, without trimming. SMS checks the phone
                        // format, and SMTP checks the mail format plus a 100-character limit. Any
                        // other medio name gives 7026.
                        switch (objGpinMedioEnvioResultado.VchNombreMedioEnvio)
                        {
                            case "SMS":
                                if (!_objClienteneg.ValidarFormatoNumeroCelular(objClientePin.vchDatoMedioEnvio))
                                {
                                    _objComponenteValidacionesResponseResult.AgregarMensajeValidacion("7015");
                                }
                                break;

                            case "SMTP":

                                if (!_objClienteneg.ValidarFormatoCorreoElectronico(objClientePin.vchDatoMedioEnvio))
                                {
                                    _objComponenteValidacionesResponseResult.AgregarMensajeValidacion("7016");
                                }
                                else
                                {
                                    if (objClientePin.vchDatoMedioEnvio.Length > 100)
                                    {
                                        _objComponenteValidacionesResponseResult.AgregarMensajeValidacion("7031");
                                    }
                                }
                                break;

                            default:
                                _objComponenteValidacionesResponseResult.AgregarMensajeValidacion("7026");
                                break;
                        }
                    }
                }


                //Validación combinacion de sistema y operación
                int intSistemaOperacionId = 0;
                // When the combination exists, its id is loaded and ObtenerRangoBloqueo returns
                // the object that the generation and block checks below read. If it does not
                // exist, intSistemaOperacionId stays 0 for the property check.
                if (!_objClientSistemaOperacionNeg.ValidarExisteSistemaxOperacion(requestSistemaOperacion))
                {
                    _objComponenteValidacionesResponseResult.AgregarMensajeValidacion("7017");
                }
                else
                {
                    intSistemaOperacionId = int.Parse(Convert.ToString(_objClientSistemaOperacionNeg.ObtenerISistemaOperacionId(requestSistemaOperacion)));
                    requestSistemaOperacion.ISistemaOperacionId = intSistemaOperacionId;
                    requestSistemaOperacion = _objClientSistemaOperacionNeg.ObtenerRangoBloqueo(requestSistemaOperacion);
                }

                // Operation code 1 marks generation, which turns on the profileId and
                // communicationOrigin checks when a notification is sent.
                validaPropiedadesDinamicas(objClientePin.ListadoPropiedades, intSistemaOperacionId, 1, blnEnviarNotificacion);

                // The count and block rules apply only when IRangoGeneracion is set and non-zero.
                if (requestSistemaOperacion.IRangoGeneracion != null && (requestSistemaOperacion.IRangoGeneracion != 0 && requestSistemaOperacion.IRangoGeneracion != null)) {

                    // True when the client already has at least ICantidadMaxima PINs in the
                    // current generation range.
                    if (ValidarCantidadMaxima(requestSistemaOperacion,objClientePin)) {
                        if (requestSistemaOperacion.IRangoBloqueo != null && (requestSistemaOperacion.IRangoBloqueo != 0 && requestSistemaOperacion.IRangoBloqueo != null))
                        {
                            string validarClienteBloqueado;
                            // If the client is not yet blocked, 7060 is added and a block is
                            // recorded. 7048 is added as well when the block window counted from
                            // the last PIN is still open.
                            if (!ValidarClienteBloqueado(requestSistemaOperacion, objClientePin))
                            {
                                _objComponenteValidacionesResponseResult.AgregarMensajeValidacion("7060");
                                BloquearCliente(requestSistemaOperacion, objClientePin);
                                 validarClienteBloqueado = ValidarBloqueoVigente(requestSistemaOperacion, objClientePin);

                                if (validarClienteBloqueado != "")
                                {
                                    string bloqueovalor = requestSistemaOperacion.IRangoBloqueoValor.ToString();
                                    // Maps IRangoBloqueo to a unit word: 6 años, 5 meses, 4 Días,
                                    // 3 Semanas, 2 Horas, anything else Minutos. Example: value 3
                                    // with range 2 adds "por 3 Horas desde " followed by the last
                                    // PIN's time.
                                    string bloqueo = requestSistemaOperacion.IRangoBloqueo == 6 ? "años" : requestSistemaOperacion.IRangoBloqueo == 5 ? "meses" : requestSistemaOperacion.IRangoBloqueo == 4 ? "Días" : requestSistemaOperacion.IRangoBloqueo == 3 ? "Semanas" : requestSistemaOperacion.IRangoBloqueo == 2 ? "Horas" : "Minutos";
                                    _objComponenteValidacionesResponseResult.AgregarMensajeValidacionDinamico("7048", "por " + bloqueovalor + " " + bloqueo + " desde " + validarClienteBloqueado);
                                }
                            } else {
                                // The client is already blocked. If the window is still open, 7048
                                // reports it. Otherwise the block record is removed, yet 7060 is
                                // still added, so this request is rejected in both cases.
                                string validarBloqueo = ValidarBloqueoVigente(requestSistemaOperacion, objClientePin);
                                if (validarBloqueo != "") {
                                    string bloqueovalor = requestSistemaOperacion.IRangoBloqueoValor.ToString();
                                    string bloqueo = requestSistemaOperacion.IRangoBloqueo == 6 ? "años" : requestSistemaOperacion.IRangoBloqueo == 5 ? "meses" : requestSistemaOperacion.IRangoBloqueo == 4 ? "Días" : requestSistemaOperacion.IRangoBloqueo == 3 ? "Semanas" : requestSistemaOperacion.IRangoBloqueo == 2 ? "Horas" : "Minutos";
                                    _objComponenteValidacionesResponseResult.AgregarMensajeValidacionDinamico("7048", "por " + bloqueovalor + " " + bloqueo + " desde " + validarBloqueo);
                                } else {
                                    _objComponenteValidacionesResponseResult.AgregarMensajeValidacion("7060");
                                    _objClientesBloqueadosNeg.DesbloquearCliente(new GpinClientesBloqueados
                                    {
                                        ClienteId = objClientePin.ClienteId,
                                        SistemaOperacionId = requestSistemaOperacion.ISistemaOperacionId
                                    });
                                }
                            }

                        } else {
                            // The maximum was reached but no block range is configured, so only
                            // 7047 is reported.
                            _objComponenteValidacionesResponseResult.AgregarMensajeValidacion("7047");
                        }
                    }

                }


            }
            catch
            {
                throw;
            }


            return true;
        }

        /// <summary>
        /// Validation for MigrarPin. It covers the same identifiers, system, operación and IMEI
        /// checks as generation, and it requires a Pin (7072). It has no medio checks, no
        /// numeric-range checks and no blocking rules. The PIN is the one supplied by the caller,
        /// not a generated one.
        /// </summary>
        public bool ValidarDatosEntradaMigracionPin(GpinClientePin objClientePin)
        {
            long lngResultado = 0;


            try
            {

                GpinSistemaOperacion requestSistemaOperacion = new GpinSistemaOperacion()
                {
                    ISistemaId = objClientePin.SistemaId == null ? 0 : objClientePin.SistemaId,
                    IOperacionId = objClientePin.OperacionId == null ? 0 : objClientePin.OperacionId,
                    IEstadoSistemaOperacion = 1
                };

                ///Validación ClienteId 
                if (string.IsNullOrWhiteSpace(objClientePin.ClienteId))
                {
                    _objComponenteValidacionesResponseResult.AgregarMensajeValidacion("7001");
                }
                else
                {
                    if (objClientePin.ClienteId.Trim().Length > 100)
                    {
                        _objComponenteValidacionesResponseResult.AgregarMensajeValidacion("7028");
                    }
                }

                ///Validación SistemaId 
                if (objClientePin.SistemaId == null)
                {
                    _objComponenteValidacionesResponseResult.AgregarMensajeValidacion("7002");
                }

                ///Validación OperacionId 
                if (objClientePin.OperacionId == null)
                {
                    _objComponenteValidacionesResponseResult.AgregarMensajeValidacion("7003");
                }

                ///Validación vchUsuario 
                if (string.IsNullOrWhiteSpace(objClientePin.vchUsuario))
                {
                    _objComponenteValidacionesResponseResult.AgregarMensajeValidacion("7020");
                }
                else
                {
                    if (objClientePin.vchUsuario.Trim().Length > 100)
                    {
                        _objComponenteValidacionesResponseResult.AgregarMensajeValidacion("7032");
                    }
                }

                ///Validación Pin 
                if (string.IsNullOrWhiteSpace(objClientePin.Pin))
                {
                    _objComponenteValidacionesResponseResult.AgregarMensajeValidacion("7072");
                }

                GpinSistema requestSistema = new GpinSistema()
                {
                    ISistemaId = objClientePin.SistemaId == null ? 0 : objClientePin.SistemaId,
                    IEstadoSistema = 1
                };

                //Validación ingreso sistema
                if (_objClientSistemasNeg.ObtenerSistemaxId(requestSistema) == null)
                {
                    _objComponenteValidacionesResponseResult.AgregarMensajeValidacion("7009");
                }

                GPinOperacion requestOperacion = new GPinOperacion()
                {
                    IOperacionId = objClientePin.OperacionId == null ? 0 : objClientePin.OperacionId,
                    IEstadoOperacion = 1
                };

                var objGPinOperacion = _objClientOperacionNeg.ObtenerOperacionxId(requestOperacion);

                //Validación ingreso operación
                if (objGPinOperacion == null)
                {
                    _objComponenteValidacionesResponseResult.AgregarMensajeValidacion("7010");
                }
                else
                {
                    if ((bool)objGPinOperacion.IRequiereImei)
                    {
                        if (objClientePin.Imei == null)
                        {
                            _objComponenteValidacionesResponseResult.AgregarMensajeValidacion("7011");
                        }
                        else
                        {
                            if (!long.TryParse(objClientePin.Imei.ToString(), out lngResultado))
                            {
                                _objComponenteValidacionesResponseResult.AgregarMensajeValidacion("7012");
                            }
                            else
                            {
                                if (objClientePin.Imei.ToString().Length != 15)
                                {
                                    _objComponenteValidacionesResponseResult.AgregarMensajeValidacion("7013");
                                }
                            }

                        }
                    }
                    else
                    {
                        objClientePin.Imei = null; //El imei se envía null dado que la operación no requiere imei
                    }
                }

                //Validación combinacion de sistema y operación
                int intSistemaOperacionId = 0;
                if (!_objClientSistemaOperacionNeg.ValidarExisteSistemaxOperacion(requestSistemaOperacion))
                {
                    _objComponenteValidacionesResponseResult.AgregarMensajeValidacion("7017");
                }
                else
                {
                    intSistemaOperacionId = int.Parse(Convert.ToString(_objClientSistemaOperacionNeg.ObtenerISistemaOperacionId(requestSistemaOperacion)));
                    requestSistemaOperacion.ISistemaOperacionId = intSistemaOperacionId;
                    requestSistemaOperacion = _objClientSistemaOperacionNeg.ObtenerRangoBloqueo(requestSistemaOperacion);
                }

                // Operation code 3 matches none of the Requerido rules in validaPropiedadesMigrar,
                // so missing mandatory properties add no 7037. MigrarPin does not copy
                // ListadoPropiedades, so the list arrives null and the method does nothing.
                validaPropiedadesMigrar(objClientePin.ListadoPropiedades, intSistemaOperacionId, 3, false);

                // Called for its side effect of loading ICantidadMaxima into objClientePin. Its
                // boolean result is not used, so reaching the maximum does not stop a migration.
                ValidarCantidadMaxima(requestSistemaOperacion, objClientePin);
            }
            catch
            {
                throw;
            }


            return true;
        }


        /// <summary>
        /// Returns the formatted time of the client's last PIN while the block window that starts
        /// there is still open, and an empty string otherwise. Example: last PIN at 10:00 with
        /// range 2 (hours) and value 3 gives an end of 13:00. At 12:00 the time text is returned,
        /// and at 14:00 an empty string is returned.
        /// </summary>
        private string ValidarBloqueoVigente(GpinSistemaOperacion objSistemaOperacion, GpinClientePin objClientePin) {
            
            DateTime validarBloqueoVigente = _objClientesBloqueadosNeg.ConsultaUltimoPinCliente(objSistemaOperacion.ISistemaId, objSistemaOperacion.IOperacionId, objClientePin.ClienteId);
            string resultadoBloqueoVigente = "";
            // Formatted before the range is added, so the caller reports the start of the block
            // rather than its end. It uses a 12-hour clock with an AM/PM designator from the
            // current culture.
            string strFechaUltimoPin = validarBloqueoVigente.ToString("MM/dd/yyyy hh:mm:ss.fff tt");
            if (objSistemaOperacion.IRangoBloqueo == null || objSistemaOperacion.IRangoBloqueo == 0) {
                return resultadoBloqueoVigente;
            } else if (objSistemaOperacion.IRangoBloqueo == 1) {
                validarBloqueoVigente = validarBloqueoVigente.AddMinutes((double)objSistemaOperacion.IRangoBloqueoValor);
            } else if (objSistemaOperacion.IRangoBloqueo == 2) {
                validarBloqueoVigente = validarBloqueoVigente.AddHours((double)objSistemaOperacion.IRangoBloqueoValor);
            } else if (objSistemaOperacion.IRangoBloqueo == 3) {
                // Range 3 counts weeks as seven days each. Example: value 2 adds 14 days.
                validarBloqueoVigente = validarBloqueoVigente.AddDays((double)((long)objSistemaOperacion.IRangoBloqueoValor * 7));
            } else if (objSistemaOperacion.IRangoBloqueo == 4) {
                validarBloqueoVigente = validarBloqueoVigente.AddDays((double)objSistemaOperacion.IRangoBloqueoValor);
            } else if (objSistemaOperacion.IRangoBloqueo == 5) {

                validarBloqueoVigente = validarBloqueoVigente.AddMonths((int)objSistemaOperacion.IRangoBloqueoValor);
            } else if (objSistemaOperacion.IRangoBloqueo == 6) {
                validarBloqueoVigente = validarBloqueoVigente.AddYears((int)objSistemaOperacion.IRangoBloqueoValor);
            }

            // A range value outside 1–6 leaves the date unchanged, so the block then counts as
            // open only while the last PIN time is not in the past.
            if (validarBloqueoVigente >= DateTime.Now){
                return strFechaUltimoPin;
            } else {
                return resultadoBloqueoVigente;
            }
        }

        /// <summary>
        /// Carga en el pin la cantidad maxima y el rango de generacion del sistema operacion, y valida
        /// si el cliente ya llego a la cantidad maxima de pines en su rango vigente.
        /// </summary>
        private bool ValidarCantidadMaxima(GpinSistemaOperacion objSistemaOperacion, GpinClientePin objClientePin) {
            _objClientSistemaOperacionNeg.ObtenerCantidadMaxima(objSistemaOperacion, objClientePin);
            int intCantidadPin = _objClienteneg.ObtenerCantidadPinxCliente(objClientePin, objSistemaOperacion);
            // Returns false when no maximum is configured. Example: with a maximum of 3, a count
            // of 3 or more returns true.
            return objClientePin.ICantidadMaxima.HasValue && intCantidadPin >= objClientePin.ICantidadMaxima.Value;
        }

        private void BloquearCliente(GpinSistemaOperacion objSistemaOperacion, GpinClientePin objClientePin) {
            
            _objClientesBloqueadosNeg.BloquearCliente(new GpinClientesBloqueados {
                ClienteId= objClientePin.ClienteId,
                SistemaOperacionId= objSistemaOperacion.ISistemaOperacionId
            });

        }
        /// <summary>
        /// A result of exactly 1 from the lookup means the client is blocked for this
        /// sistema-operación. Any other value counts as not blocked.
        /// </summary>
        private bool ValidarClienteBloqueado(GpinSistemaOperacion objSistemaOperacion, GpinClientePin objClientePin) {
            return _objClientesBloqueadosNeg.ConsultaClienteBloqueado(new GpinClientesBloqueados {
                ClienteId = objClientePin.ClienteId,
                SistemaOperacionId = objSistemaOperacion.ISistemaOperacionId
            }) == 1;
        }

        /// <summary>
        /// Validation for ValidarPin. It adds codes for the identifiers, a Pin of at most 500
        /// trimmed characters, the user, numeric ranges, system, operación and IMEI, and the
        /// sistema-operación combination. Properties are then checked with operation code 2 and no
        /// notification. It returns true whenever it does not throw.
        /// </summary>
        public bool ValidarDatosEntradaValidarPINCliente(GpinClienteValidarPin objClienteValidarPin)
        {
            try
            {

                ///Validación ClienteId 
                if (string.IsNullOrWhiteSpace(objClienteValidarPin.ClienteId))
                {
                    _objComponenteValidacionesResponseResult.AgregarMensajeValidacion("7001");
                }
                else
                {
                    if (objClienteValidarPin.ClienteId.Trim().Length > 100)
                    {
                        _objComponenteValidacionesResponseResult.AgregarMensajeValidacion("7028");
                    }
                }

                ///Validación SistemaId 
                if (objClienteValidarPin.SistemaId == null)
                {
                    _objComponenteValidacionesResponseResult.AgregarMensajeValidacion("7002");
                }

                ///Validación OperacionId 
                if (objClienteValidarPin.OperacionId == null)
                {
                    _objComponenteValidacionesResponseResult.AgregarMensajeValidacion("7003");
                }

                ///Validación Pin 
                if (string.IsNullOrWhiteSpace(objClienteValidarPin.Pin))
                {
                    _objComponenteValidacionesResponseResult.AgregarMensajeValidacion("7021");
                }
                else
                {
                    // The 500-character limit is checked on the trimmed text, while the untrimmed
                    // value is the one that is encrypted later.
                    if (objClienteValidarPin.Pin.Trim().Length > 500)
                    {
                        _objComponenteValidacionesResponseResult.AgregarMensajeValidacion("7033");
                    }
                }


                ///Validación vchUsuario 
                if (string.IsNullOrWhiteSpace(objClienteValidarPin.vchUsuario))
                {
                    _objComponenteValidacionesResponseResult.AgregarMensajeValidacion("7020");
                }
                else
                {
                    if (objClienteValidarPin.vchUsuario.Trim().Length > 100)
                    {
                        _objComponenteValidacionesResponseResult.AgregarMensajeValidacion("7032");
                    }
                }

                ValidarRangosNumericosEntradaValidarPINCliente(objClienteValidarPin);

                GpinSistema requestSistema = new GpinSistema()
                {
                    ISistemaId = objClienteValidarPin.SistemaId == null ? 0 : objClienteValidarPin.SistemaId,
                    IEstadoSistema = 1
                };

                //Validación ingreso sistema
                if (_objClientSistemasNeg.ObtenerSistemaxId(requestSistema) == null)
                {
                    _objComponenteValidacionesResponseResult.AgregarMensajeValidacion("7009");
                }

                GPinOperacion requestOperacion = new GPinOperacion()
                {
                    IOperacionId = objClienteValidarPin.OperacionId == null ? 0 : objClienteValidarPin.OperacionId,
                    IEstadoOperacion = 1
                };

                var objGPinOperacion = _objClientOperacionNeg.ObtenerOperacionxId(requestOperacion);

                //Validación ingreso operación
                if (objGPinOperacion == null)
                {
                    _objComponenteValidacionesResponseResult.AgregarMensajeValidacion("7010");
                }
                else
                {
                    if ((bool)objGPinOperacion.IRequiereImei)
                    {
                        if (objClienteValidarPin.Imei == null)
                        {
                            _objComponenteValidacionesResponseResult.AgregarMensajeValidacion("7011");
                        }
                        else
                        {
                            long lngResultado = 0;
                            if (!long.TryParse(objClienteValidarPin.Imei.ToString(), out lngResultado))
                            {
                                _objComponenteValidacionesResponseResult.AgregarMensajeValidacion("7012");
                            }
                            else
                            {
                                if (objClienteValidarPin.Imei.ToString().Length != 15)
                                {
                                    _objComponenteValidacionesResponseResult.AgregarMensajeValidacion("7013");
                                }
                            }

                        }
                    }
                    else
                    {
                        objClienteValidarPin.Imei = null; //El imei se envía null dado que la operación no requiere imei
                    }
                }


                int intISistemaOperacionId = 0;
                GpinSistemaOperacion objSistemaOperacion = new GpinSistemaOperacion()
                {
                    ISistemaId = objClienteValidarPin.SistemaId == null ? 0 : objClienteValidarPin.SistemaId,
                    IOperacionId = objClienteValidarPin.OperacionId == null ? 0 : objClienteValidarPin.OperacionId,
                    IEstadoSistemaOperacion = 1
                };

                if (!_objClientSistemaOperacionNeg.ValidarExisteSistemaxOperacion(objSistemaOperacion))
                {
                    _objComponenteValidacionesResponseResult.AgregarMensajeValidacion("7017");
                }
                else
                {
                    intISistemaOperacionId = int.Parse(Convert.ToString(_objClientSistemaOperacionNeg.ObtenerISistemaOperacionId(objSistemaOperacion)));
                }

                // Passing false for notification skips the profileId and communicationOrigin
                // checks, and code 2 selects the properties whose Requerido value is 2 or 4.
                validaPropiedadesDinamicas(objClienteValidarPin.ListadoPropiedades, intISistemaOperacionId, 2, false);

            }
            catch
            {
                throw;
            }


            return true;
        }

        /// <summary>
        /// Parses each id through its string form and returns false on every path, so only the
        /// added codes matter. A null nullable id prints as an empty string, which fails TryParse.
        /// A null SistemaId therefore gets 7006 here on top of 7002, and zero or a negative value
        /// gets 7027.
        /// </summary>
        private bool ValidarRangosNumericosEntradaGenerarPin(GpinClientePin objClientePin, bool blnEnviarNotificacion)
        {
            bool blnRetorno = false;
            Int64 lngResultado = 0;


            if (!Int64.TryParse(objClientePin.SistemaId.ToString(), out lngResultado))
            {
                _objComponenteValidacionesResponseResult.AgregarMensajeValidacion("7006");
            }
            else
            {
                if (lngResultado <= 0 || lngResultado > long.MaxValue)
                {
                    _objComponenteValidacionesResponseResult.AgregarMensajeValidacion("7027");
                }
            }

            if (!Int64.TryParse(objClientePin.OperacionId.ToString(), out lngResultado))
            {
                _objComponenteValidacionesResponseResult.AgregarMensajeValidacion("7007");
            }
            else
            {
                if (lngResultado <= 0 | lngResultado > long.MaxValue)
                {
                    _objComponenteValidacionesResponseResult.AgregarMensajeValidacion("7029");
                }
            }

            if (blnEnviarNotificacion)
            {
                // When notification is on, a MedioEnvioId that does not parse adds 7008 and
                // returns at once, skipping the range check.
                if (!Int64.TryParse(objClientePin.MedioEnvioId.ToString(), out lngResultado))
                {
                    _objComponenteValidacionesResponseResult.AgregarMensajeValidacion("7008");
                    return blnRetorno;

                }

                if (lngResultado <= 0 || lngResultado > long.MaxValue)
                {
                    _objComponenteValidacionesResponseResult.AgregarMensajeValidacion("7030");
                }
            }


            return blnRetorno;
        }

        /// <summary>
        /// Same range checks for ValidarPin without the medio. A failed OperacionId parse adds 7007
        /// and returns early, which here ends the method anyway.
        /// </summary>
        private bool ValidarRangosNumericosEntradaValidarPINCliente(GpinClienteValidarPin objClienteValidarPin)
        {
            bool blnRetorno = false;
            Int64 lngResultado = 0;


            if (!Int64.TryParse(objClienteValidarPin.SistemaId.ToString(), out lngResultado))
            {
                _objComponenteValidacionesResponseResult.AgregarMensajeValidacion("7006");
            }
            else
            {
                if (lngResultado <= 0 || lngResultado > long.MaxValue)
                {
                    _objComponenteValidacionesResponseResult.AgregarMensajeValidacion("7027");
                }
            }

            if (!Int64.TryParse(objClienteValidarPin.OperacionId.ToString(), out lngResultado))
            {
                _objComponenteValidacionesResponseResult.AgregarMensajeValidacion("7007");
                return blnRetorno;
            }
            else
            {
                if (lngResultado <= 0 | lngResultado > long.MaxValue)
                {
                    _objComponenteValidacionesResponseResult.AgregarMensajeValidacion("7029");
                }
            }


            return blnRetorno;
        }

        /// <summary>
        /// Checks the request properties against the properties linked to the sistema-operación.
        /// intOperacion 1 is generation and 2 is validation. With notification on generation, both
        /// profileId and communicationOrigin must be configured as mandatory, or 7050 or 7067 is
        /// added. Each supplied property is checked for name, existence, link, value and pattern,
        /// and then each mandatory property the request lacks is reported.
        /// </summary>
        public void validaPropiedadesDinamicas(List<Propiedad> lstPropiedades, int intISistemaOperacionId, int intOperacion, bool blnEnvioNotificacion)
        {
            int cantidad = 0;
            if (lstPropiedades != null)
            {
                List<Propiedad> lstPropObligatorias = _objClientSistemaOperacionNeg.ObtenerPropiedadesObligatorias(new Propiedad { IdSistemaOperacion = intISistemaOperacionId });
                if (lstPropObligatorias != null && lstPropObligatorias.Count() != 0)
                {
                    GPinPropiedades objGPinPropiedades = new GPinPropiedades();
                    objGPinPropiedades.VCHNOMBRE = "profileId";
                    GPinPropiedades objLstPropiedadesObligatoriasProfileId = _objClientPropiedadesNeg.ValidarExistePropiedad(objGPinPropiedades);
                    // cantidad counts how many mandatory entries match the profileId id, and the
                    // next loop adds matches for communicationOrigin. With both configured once
                    // each, it reaches 2. A value of 0 or 1 means at least one is not configured.
                    for (int i = 0; i < lstPropObligatorias.Count(); i++)
                    {
                        if (lstPropObligatorias[i].IdPropiedad == objLstPropiedadesObligatoriasProfileId.IIDPROPIEDADES)
                        {
                            cantidad++;
                        }
                    }
                    objGPinPropiedades.VCHNOMBRE = "communicationOrigin";
                    GPinPropiedades objLstPropiedadesObligatoriasComunicationOrigin = _objClientPropiedadesNeg.ValidarExistePropiedad(objGPinPropiedades);
                    for (int i = 0; i < lstPropObligatorias.Count(); i++)
                    {
                        if (lstPropObligatorias[i].IdPropiedad == objLstPropiedadesObligatoriasComunicationOrigin.IIDPROPIEDADES)
                        {
                            cantidad++;
                        }
                    }
                    // When the request sends either property but the configuration does not have
                    // both, the result is 7067. When it sends neither and the configuration lacks
                    // one, the result is 7050. With both configured (cantidad 2), nothing is added
                    // here.
                    if (blnEnvioNotificacion && intOperacion == 1)
                    {
                        int cont=0;
                        for (int i = 0; i < lstPropiedades.Count(); i++)
                        {
                            if (lstPropiedades[i].Nombre.ToUpper() == "PROFILEID" ||lstPropiedades[i].Nombre.ToUpper() == "COMMUNICATIONORIGIN")
                            {
                                cont++;
                            }
                        }
                        if (cont > 0)
                        {
                            if (cantidad == 0 || cantidad == 1)
                            {
                                _objComponenteValidacionesResponseResult.AgregarMensajeValidacion("7067");
                            }
                        }
                        if (cont == 0)
                        {
                            if (cantidad == 0 || cantidad == 1)
                            {
                                _objComponenteValidacionesResponseResult.AgregarMensajeValidacion("7050");
                            }
                        }
                          
                    }

                    // Set before the per-property loop, so it stays true even if the property
                    // checks below add codes.
                    blnCountObligatorias = true;
                    var objAuxListPropiedades = new List<string>();
                    foreach (var objPropiedad in lstPropiedades)
                    {
                        if (string.IsNullOrWhiteSpace(objPropiedad.Nombre))
                        {
                            _objComponenteValidacionesResponseResult.AgregarMensajeValidacion("7035");
                        }
                        else
                        {
                            // Duplicate detection compares names exactly, so "Codigo" and "CODIGO"
                            // count as different. A duplicate is reported but still validated and
                            // added again.
                            for (int j = 0; j < objAuxListPropiedades.Count; j++)
                            {
                                if (objAuxListPropiedades[j] == objPropiedad.Nombre)
                                {
                                    //Validación nombre de la propiedad repetidas
                                    _objComponenteValidacionesResponseResult.AgregarMensajeValidacionDinamico("7046", objPropiedad.Nombre);
                                    break;
                                }
                            }
                            objAuxListPropiedades.Add(objPropiedad.Nombre);

                            GPinPropiedades objGPinPropiedadesParametro = new GPinPropiedades();
                            objGPinPropiedadesParametro.VCHNOMBRE = objPropiedad.Nombre;
                            GPinPropiedades objLstPropiedadesObligatorias = _objClientPropiedadesNeg.ValidarExistePropiedad(objGPinPropiedadesParametro);
                            if (objLstPropiedadesObligatorias == null)
                            {
                                _objComponenteValidacionesResponseResult.AgregarMensajeValidacionDinamico("7036", objPropiedad.Nombre);
                            }
                            else
                            {
                                // Stores the catalogue id on the caller's property object. The
                                // missing-mandatory check below matches on this id, and later data
                                // calls receive the same objects.
                                objPropiedad.IdPropiedad = objLstPropiedadesObligatorias.IIDPROPIEDADES;
                                //Validación de combinación de sistema, operación y nombre de la propiedad, si existe obtiene la obligatoriedad de la propiedad.
                                objPropiedad.IdSistemaOperacion = intISistemaOperacionId;
                                if (!_objClientSistemaOperacionNeg.ValidarExisteSistemaOperacionxPropiedad(objPropiedad))
                                {
                                    _objComponenteValidacionesResponseResult.AgregarMensajeValidacionDinamico("7038", objPropiedad.Nombre);
                                }
                                else
                                {
                                    Propiedad objPropiedadAux = _objClientSistemaOperacionNeg.OptenerSistemaOperacionxPropiedad(objPropiedad);
                                    objPropiedad.Requerido = objPropiedadAux.Requerido;
                                    objPropiedad.ReglaValidacion = objPropiedadAux.ReglaValidacion;
                                }

                                //Validación valor de la propiedad 
                                if (string.IsNullOrWhiteSpace(objPropiedad.Valor))
                                {
                                    _objComponenteValidacionesResponseResult.AgregarMensajeValidacionDinamico("7040", objPropiedad.Nombre);
                                } else {
                                    if (!string.IsNullOrWhiteSpace(objPropiedad.ReglaValidacion)) {
                                        // Regex.IsMatch succeeds on any match inside the value, so
                                        // a rule must use ^ and $ to constrain the whole value.
                                        // Example: rule "\d{3}" accepts "ab123cd".
                                        if (!Regex.IsMatch(objPropiedad.Valor, objPropiedad.ReglaValidacion)) {
                                            _objComponenteValidacionesResponseResult.AgregarMensajeValidacionDinamico("7039", objPropiedad.Nombre);

                                        }
                                    
                                    }
                                
                                }

                            }
                        }
                    }


                    foreach (var objPropiedadObli in lstPropObligatorias)
                    {
                        if (lstPropiedades.FirstOrDefault(x => x.IdPropiedad == objPropiedadObli.IdPropiedad) == null)
                        {
                            // && binds tighter than ||. Requerido 2 is required for both
                            // operations, 3 only for generation (1) and 4 only for validation (2).
                            // Example: a mandatory property with Requerido 3 missing from a
                            // validation request adds nothing.
                            if (intOperacion == 2 && (objPropiedadObli.Requerido == 4 || objPropiedadObli.Requerido == 2) ||
                                intOperacion == 1 && (objPropiedadObli.Requerido == 3 || objPropiedadObli.Requerido == 2))
                            {
                                GPinPropiedades objGPinPropiedadesObli = _objClientPropiedadesNeg.ValidarExistePropiedad(new GPinPropiedades
                                {
                                    IIDPROPIEDADES = Convert.ToInt32(objPropiedadObli.IdPropiedad.ToString())
                                });
                                string strPropiedad = objGPinPropiedadesObli == null ? "" : objGPinPropiedadesObli.VCHNOMBRE;
                                _objComponenteValidacionesResponseResult.AgregarMensajeValidacionDinamico("7037", strPropiedad);
                            }
                        }
                    }
                }
                else
                {
                    // No mandatory properties are configured, so with notification on generation
                    // any profileId or communicationOrigin in the request gives 7067, and sending
                    // neither gives 7050.
                    if (blnEnvioNotificacion && intOperacion == 1)
                    {
                        int cont = 0;
                        for (int i = 0; i < lstPropiedades.Count(); i++)
                        {
                            if (lstPropiedades[i].Nombre.ToUpper() == "PROFILEID" || lstPropiedades[i].Nombre.ToUpper() == "COMMUNICATIONORIGIN")
                            {
                                cont++;
                            }
                        }
                        if (cont > 0)
                        {
                            _objComponenteValidacionesResponseResult.AgregarMensajeValidacion("7067");
                        }
                        if (cont == 0)
                        {
                            _objComponenteValidacionesResponseResult.AgregarMensajeValidacion("7050");
                            return;
                        }
                    }
                }
            }
            else
            {
                // The request has no property list. The same profileId and communicationOrigin
                // count decides 7050, and any property required for this operation gives 7041 and
                // ends the check.
                List<Propiedad> lstPropObligatorias = _objClientSistemaOperacionNeg.ObtenerPropiedadesObligatorias(new Propiedad { IdSistemaOperacion = intISistemaOperacionId });
                if (lstPropObligatorias != null && lstPropObligatorias.Count() != 0)
                {
                    GPinPropiedades objGPinPropiedades = new GPinPropiedades();
                    objGPinPropiedades.VCHNOMBRE = "profileId";
                    GPinPropiedades objLstPropiedadesObligatoriasProfileId = _objClientPropiedadesNeg.ValidarExistePropiedad(objGPinPropiedades);
                    for (int i = 0; i < lstPropObligatorias.Count(); i++)
                    {
                        if (lstPropObligatorias[i].IdPropiedad == objLstPropiedadesObligatoriasProfileId.IIDPROPIEDADES)
                        {
                            cantidad++;
                        }
                    }
                    objGPinPropiedades.VCHNOMBRE = "communicationOrigin";
                    GPinPropiedades objLstPropiedadesObligatoriasComunicationOrigin = _objClientPropiedadesNeg.ValidarExistePropiedad(objGPinPropiedades);
                    for (int i = 0; i < lstPropObligatorias.Count(); i++)
                    {
                        if (lstPropObligatorias[i].IdPropiedad == objLstPropiedadesObligatoriasComunicationOrigin.IIDPROPIEDADES)
                        {
                            cantidad++;
                        }
                    }
                    if (cantidad==0 || cantidad == 1)
                    {
                        if (blnEnvioNotificacion && intOperacion == 1)
                        {
                            _objComponenteValidacionesResponseResult.AgregarMensajeValidacion("7050");
                        }
                    }
                    // Parsed as Requerido == 2 || (Requerido == 3 && generation) || (Requerido ==
                    // 4 && validation), the same rule used for individual missing properties
                    // above.
                    if (lstPropObligatorias.Where(x => x.Requerido == 2 || x.Requerido == 3 && intOperacion == 1 || 
                    x.Requerido == 4 && intOperacion == 2).Count() > 0)
                    {
                        _objComponenteValidacionesResponseResult.AgregarMensajeValidacion("7041");
                        return;
                    }
                }
                else
                {
                    if (blnEnvioNotificacion && intOperacion == 1)
                    {
                        _objComponenteValidacionesResponseResult.AgregarMensajeValidacion("7050");
                    }
                }
            }
        }

        /// <summary>
        /// Per-property checks for migration, the same as in validaPropiedadesDinamicas but without
        /// the profileId and communicationOrigin rules. Nothing is checked when the list is null or
        /// when no mandatory properties are configured.
        /// </summary>
        public void validaPropiedadesMigrar(List<Propiedad> lstPropiedades, int intISistemaOperacionId, int intOperacion, bool blnEnvioNotificacion)
        {

            if (lstPropiedades != null)
            {
                List<Propiedad> lstPropObligatorias = _objClientSistemaOperacionNeg.ObtenerPropiedadesObligatorias(new Propiedad { IdSistemaOperacion = intISistemaOperacionId });
                if (lstPropObligatorias != null)
                {
                    if (lstPropObligatorias.Count() != 0)
                    {
                        blnCountObligatorias = true;
                        var objAuxListPropiedades = new List<string>();
                        foreach (var objPropiedad in lstPropiedades)
                        {
                            if (string.IsNullOrWhiteSpace(objPropiedad.Nombre))
                            {
                                _objComponenteValidacionesResponseResult.AgregarMensajeValidacion("7035");
                            }
                            else
                            {
                                for (int j = 0; j < objAuxListPropiedades.Count; j++)
                                {
                                    if (objAuxListPropiedades[j] == objPropiedad.Nombre)
                                    {
                                        //Validación nombre de la propiedad repetidas
                                        _objComponenteValidacionesResponseResult.AgregarMensajeValidacionDinamico("7046", objPropiedad.Nombre);
                                        break;
                                    }
                                }
                                objAuxListPropiedades.Add(objPropiedad.Nombre);

                                GPinPropiedades objGPinPropiedadesParametro = new GPinPropiedades();
                                objGPinPropiedadesParametro.VCHNOMBRE = objPropiedad.Nombre;
                                GPinPropiedades objLstPropiedadesObligatorias = _objClientPropiedadesNeg.ValidarExistePropiedad(objGPinPropiedadesParametro);
                                if (objLstPropiedadesObligatorias == null)
                                {
                                    _objComponenteValidacionesResponseResult.AgregarMensajeValidacionDinamico("7036", objPropiedad.Nombre);
                                }
                                else
                                {
                                    objPropiedad.IdPropiedad = objLstPropiedadesObligatorias.IIDPROPIEDADES;
                                    //Validación de combinación de sistema, operación y nombre de la propiedad, si existe obtiene la obligatoriedad de la propiedad.
                                    objPropiedad.IdSistemaOperacion = intISistemaOperacionId;
                                    if (!_objClientSistemaOperacionNeg.ValidarExisteSistemaOperacionxPropiedad(objPropiedad))
                                    {
                                        _objComponenteValidacionesResponseResult.AgregarMensajeValidacionDinamico("7038", objPropiedad.Nombre);
                                    }
                                    else
                                    {
                                        Propiedad objPropiedadAux = _objClientSistemaOperacionNeg.OptenerSistemaOperacionxPropiedad(objPropiedad);
                                        objPropiedad.Requerido = objPropiedadAux.Requerido;
                                        objPropiedad.ReglaValidacion = objPropiedadAux.ReglaValidacion;
                                    }

                                    //Validación valor de la propiedad 
                                    if (string.IsNullOrWhiteSpace(objPropiedad.Valor))
                                    {
                                        _objComponenteValidacionesResponseResult.AgregarMensajeValidacionDinamico("7040", objPropiedad.Nombre);
                                    }
                                    else
                                    {
                                        if (!string.IsNullOrWhiteSpace(objPropiedad.ReglaValidacion))
                                        {
                                            if (!Regex.IsMatch(objPropiedad.Valor, objPropiedad.ReglaValidacion))
                                            {
                                                _objComponenteValidacionesResponseResult.AgregarMensajeValidacionDinamico("7039", objPropiedad.Nombre);

                                            }

                                        }

                                    }

                                }
                            }
                        }


                        // With intOperacion 3 from ValidarDatosEntradaMigracionPin, neither
                        // condition can hold, so this loop adds no codes on the migration path.
                        foreach (var objPropiedadObli in lstPropObligatorias)
                        {
                            if (lstPropiedades.FirstOrDefault(x => x.IdPropiedad == objPropiedadObli.IdPropiedad) == null)
                            {
                                if (intOperacion == 2 && (objPropiedadObli.Requerido == 4 || objPropiedadObli.Requerido == 2) ||
                                    intOperacion == 1 && (objPropiedadObli.Requerido == 3 || objPropiedadObli.Requerido == 2))
                                {
                                    GPinPropiedades objGPinPropiedades = _objClientPropiedadesNeg.ValidarExistePropiedad(new GPinPropiedades
                                    {
                                        IIDPROPIEDADES = Convert.ToInt32(objPropiedadObli.IdPropiedad.ToString())
                                    });
                                    string strPropiedad = objGPinPropiedades == null ? "" : objGPinPropiedades.VCHNOMBRE;
                                    _objComponenteValidacionesResponseResult.AgregarMensajeValidacionDinamico("7037", strPropiedad);
                                }
                            }
                        }
                    }
                
                }


            }
        }

        /// <summary>
        /// Validates the audit request and, when it passes, returns the trace records from
        /// ConsultaAuditoriaNeg. EsValido is true only when at least one record is found: 7053 with
        /// records, 7052 without. A query exception gives 7055, and the log entry's user is the
        /// ClienteId, or DatoMedioenvio when ClienteId is blank.
        /// </summary>
        public ResponseAuditoriaPin ConsultaAuditoria(RequestAuditoriaPin objRequestAuditoriaPin)
        {
            ResponseAuditoriaPin objResponseAuditoriaPin = new ResponseAuditoriaPin();
            GpinAuditoriaNeg objGpinAuditoriaNeg = new GpinAuditoriaNeg();
            ValidacionRequestAuditoriaPin(objRequestAuditoriaPin);
            List<Traceability> lstTraceabilityResult = new List<Traceability>();

            if (_objComponenteValidacionesResponseResult.ListExcepcionResult == null || !_objComponenteValidacionesResponseResult.ListExcepcionResult.Any())
            {
                try
                {
                    lstTraceabilityResult = objGpinAuditoriaNeg.ConsultaAuditoriaNeg(objRequestAuditoriaPin);
                    objResponseAuditoriaPin.EsValido = lstTraceabilityResult.Count == 0 ? false : true;
                    objResponseAuditoriaPin.MensajeResult = lstTraceabilityResult.Count == 0 ? _objComponenteValidacionesResponseResult.AgregarMensajeDinamico("7052","") : _objComponenteValidacionesResponseResult.AgregarMensajeDinamico("7053","");
                    objResponseAuditoriaPin.ListTraceabilityResult = lstTraceabilityResult;

                }
                catch (Exception ex)
                {

                    Bitacora.Escribir(HostingEnvironment.ApplicationPhysicalPath + @"LogGenerarPin.log", ex.Message);
                    objResponseAuditoriaPin.EsValido = false;
                    objResponseAuditoriaPin.MensajeResult = _objComponenteValidacionesResponseResult.AgregarMensajeDinamico("7055","");
                    objResponseAuditoriaPin.ListExcepcionResult = _objComponenteValidacionesResponseResult.ListExcepcionResult;

                    GpinLogError LogEntity = new GpinLogError();
                    LogEntity.Usuario = string.IsNullOrWhiteSpace(objRequestAuditoriaPin.ClienteId) ? objRequestAuditoriaPin.DatoMedioenvio : objRequestAuditoriaPin.ClienteId;
                    LogEntity.Metodo = System.Reflection.MethodBase.GetCurrentMethod().Name;
                    LogEntity.MensajeError = ex.Message;
                    LogEntity.FechadeCreacion = DateTime.Now;
                    _objLogErrores.InsertarLogErrores(LogEntity);
                }

            }
            else
            {
                objResponseAuditoriaPin.EsValido = false;
                objResponseAuditoriaPin.MensajeResult = "NoEsValido";
                objResponseAuditoriaPin.ListExcepcionResult = _objComponenteValidacionesResponseResult.ListExcepcionResult;
            }
            return objResponseAuditoriaPin;
        }

        /// <summary>
        /// Requires a ClienteId or a DatoMedioenvio (7068). It also requires a Metodo made only of
        /// ASCII letters, and a ClienteId whenever Metodo contains "VALIDAR" in any case. Example:
        /// Metodo "ValidarPin" without ClienteId adds 7054.
        /// </summary>
        public void ValidacionRequestAuditoriaPin(RequestAuditoriaPin objRequestAuditoriaPin)
        {
            string pattern = "";
            if (string.IsNullOrEmpty(objRequestAuditoriaPin.ClienteId) && string.IsNullOrEmpty(objRequestAuditoriaPin.DatoMedioenvio))
            {
                _objComponenteValidacionesResponseResult.AgregarMensajeValidacion("7068");
            }
            else
            {
                if (!string.IsNullOrEmpty(objRequestAuditoriaPin.DatoMedioenvio))
                {
                    // The mail pattern is not anchored, so any text that contains something shaped
                    // like an address passes. The digits-only alternative is anchored, so a phone
                    // value must consist entirely of digits.
                    pattern = @"\w+([-+.']\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*";
                    if (!(Regex.IsMatch(objRequestAuditoriaPin.DatoMedioenvio, pattern) || Regex.IsMatch(objRequestAuditoriaPin.DatoMedioenvio, @"^[0-9]+$")))
                    {
                        _objComponenteValidacionesResponseResult.AgregarMensajeValidacionDinamico("7051","Medio de envio");
                    }
                }
            }

            if (string.IsNullOrEmpty(objRequestAuditoriaPin.Metodo))
            {
                _objComponenteValidacionesResponseResult.AgregarMensajeValidacionDinamico("7037","Metodo");
            }
            else
            {
                if (!Regex.IsMatch(objRequestAuditoriaPin.Metodo, @"^[a-zA-Z]+$"))
                {
                    _objComponenteValidacionesResponseResult.AgregarMensajeValidacionDinamico("7051","Metodo");

                }
                else
                {
                    if (string.IsNullOrEmpty(objRequestAuditoriaPin.ClienteId) && objRequestAuditoriaPin.Metodo.ToUpper().Contains("VALIDAR"))
                    {
                        _objComponenteValidacionesResponseResult.AgregarMensajeValidacion("7054");
                    }
                }
            }
        }

        /// <summary>
        /// Builds the QR link: ClienteId, the separator "][", and objClientePin.Pin are encrypted
        /// together with the main key and appended to the URLAPIQR parameter. GenerarPin calls this
        /// after replacing Pin with its ciphertext, so the token wraps the encrypted PIN.
        /// ConsultarQR splits it again on the brackets.
        /// </summary>
        public string UrlNotificacionQR(GpinClientePin objClientePin)
        {
            GpinConfiguracionNeg objConfiguracionNeg = new GpinConfiguracionNeg();
            string clvEncriptada = EncriptarDatos(objClientePin.ClienteId + "][" + objClientePin.Pin);
            return objConfiguracionNeg.GetParameter((int)ParametersEnum.URLAPIQR) + clvEncriptada;
        }

        /// <summary>
        /// Packs a validation request carrying the plain PIN, encrypts its JSON with the system's
        /// security key, and wraps the result as GpinSeguridad {IdSistema, Codigo} in UTF-8 Base64.
        /// ValidarQR reverses each layer: Base64, then JSON, then the key found by IdSistema, then
        /// decryption, and finally ValidarPin.
        /// </summary>
        public string ArmarRequestValidacionPin(GpinClientePin objClientePin, string strPinGenerado)
        {
            GpinClienteValidarPin objClienteValidarPin = new GpinClienteValidarPin();
            GpinSeguridad objSeguridad = new GpinSeguridad{ IdSistema = objClientePin.SistemaId};
            objClienteValidarPin.ClienteId = objClientePin.ClienteId;
            objClienteValidarPin.Imei = objClientePin.Imei;
            objClienteValidarPin.ListadoPropiedades = objClientePin.ListadoPropiedades;
            objClienteValidarPin.OperacionId = objClientePin.OperacionId;
            objClienteValidarPin.SistemaId = objClientePin.SistemaId;
            objClienteValidarPin.vchUsuario = objClientePin.vchUsuario;
            objClienteValidarPin.Pin = strPinGenerado;

            objSeguridad.Codigo = EncriptarRequestQR(objClienteValidarPin);

            return ConvertirABase64(JsonConvert.SerializeObject(objSeguridad));
        }

        public static string ConvertirABase64(string strTexto)
        {
            // Null or empty input is returned unchanged instead of being encoded.
            if (string.IsNullOrEmpty(strTexto))
            {
                return strTexto;
            }

            return Convert.ToBase64String(Encoding.UTF8.GetBytes(strTexto));
        }

        /// <summary>
        /// Chooses the notification content for QR delivery by exact medio name. SMS gets the
        /// optional VMensajeSms text and a space before the URL, or the URL alone. SMTP gets the QR
        /// content. Any other name, including a name with trailing spaces, gives an empty string.
        /// </summary>
        public static string ArmarMensajeNotificacion(string strMedioEnvio, GpinConfiguracionQR objGpinConfiguracionQR, string strUrl, string strContentQR)
        {
            string strJson = "";

            switch (strMedioEnvio)
            {
                case "SMS":
                    strJson = string.IsNullOrEmpty(objGpinConfiguracionQR.VMensajeSms)
                          ? strUrl
                          : objGpinConfiguracionQR.VMensajeSms + " " + strUrl;
                    break;
                case "SMTP":
                    strJson = strContentQR;
                    break;
            }

            return strJson;
        }
        /// <summary>
        /// Decrypts the QR link token and looks up the stored QR data for the client and PIN it
        /// contains. Any failure, such as bad Base64, a wrong key or a token without the separator,
        /// adds 7066 and returns with EsValido left at its default.
        /// </summary>
        public GpinResponseResult ConsultarQR(GpinClienteConsultarQr objClienteConsultarQr)
        {
            GpinResponseResult objRespuestaConsultarQR = new GpinResponseResult();
            string strResultado = "";
            try
            {
                ///QUITAMOS LOS ESPACIOS INDEBIDOS POR UN SIGNO + QUE ES EL QUE DEBE IR PRESENTE
                objClienteConsultarQr.GpinClientePin = objClienteConsultarQr.GpinClientePin.Replace(" ", "+");

                ///DESENCRIPTAMOS EL VALOR QUE NOS VIENE POR EL MÉTODO
                string desencriptaKeys = DesencriptarDatos(objClienteConsultarQr.GpinClientePin);

                ///SEPARAMOS EL CLIENTEID Y EL PIN 
                string[] trazos = desencriptaKeys.Split(new[] { ']', '[' });
                // Splitting "C1][XYZ" on both brackets gives "C1", "", "XYZ". The filter removes
                // every element equal to the middle piece, here the empty one, leaving the client
                // id at 0 and the encrypted PIN at 1.
                trazos = trazos.Where(w => w != trazos[1]).ToArray();
                string clienteID = trazos[0];
                string StrPin = trazos[1];

                ///CONSULTAMOS DANDO COMO PARAMETROS EL CLIENTEID Y EL PIN 
                strResultado = _objGpinClienteQRNeg.Gpin_ClienteQR_Consultar(clienteID, StrPin);
                objRespuestaConsultarQR.EsValido = true;
                objRespuestaConsultarQR.MensajeResult = strResultado;
            }
            catch (Exception ex)
            {
                _objComponenteValidacionesResponseResult.AgregarMensajeValidacion("7066");
                Bitacora.Escribir(HostingEnvironment.ApplicationPhysicalPath + @"LogGenerarPin.log", ex.Message);
                objRespuestaConsultarQR.ListExcepcionResult = _objComponenteValidacionesResponseResult.ListExcepcionResult;
                GpinLogError LogEntity = new GpinLogError();
                LogEntity.Usuario = "UserConsultarQr";
                LogEntity.Metodo = System.Reflection.MethodBase.GetCurrentMethod().Name;
                LogEntity.MensajeError = ex.Message;
                LogEntity.FechadeCreacion = DateTime.Now;
                _objLogErrores.InsertarLogErrores(LogEntity);
            }
            return objRespuestaConsultarQR;
        }

        /// <summary>
        /// Opens the QR payload, runs the normal ValidarPin, and copies its outcome and request
        /// data into the response. A payload that cannot be decoded or decrypted adds 7065.
        /// </summary>
        public GpinReponseValidarQR ValidarQR(GpinClienteValidarQr objClienteValidarQr)
        {
            GpinReponseValidarQR objRespuestaValidarQR = new GpinReponseValidarQR();
            GpinClienteDatosPin objClienteDatosPin = new GpinClienteDatosPin();
            GpinResponseResult Response = new GpinResponseResult();

            try
            {
                GpinClienteValidarPin objClienteValidarPin = JsonConvert.DeserializeObject<GpinClienteValidarPin>(DesencriptarRequestQR(objClienteValidarQr.GpinClient));

                Response = ValidarPin(objClienteValidarPin);

                objRespuestaValidarQR.EsValido = Response.EsValido;
                objRespuestaValidarQR.MensajeResult = Response.MensajeResult;
                objRespuestaValidarQR.ListExcepcionResult = Response.ListExcepcionResult;
                objClienteDatosPin.ClienteId = objClienteValidarPin.ClienteId;
                objClienteDatosPin.Imei = objClienteValidarPin.Imei;
                objClienteDatosPin.OperacionId = objClienteValidarPin.OperacionId;
                objClienteDatosPin.SistemaId = objClienteValidarPin.SistemaId;
                // ValidarPin has replaced Pin with its ciphertext. When no error codes came back,
                // the PIN is decrypted back to plain text for the response. Otherwise the value is
                // returned as ValidarPin left it, which can be the ciphertext or null after
                // attempts were exhausted.
                objClienteDatosPin.Pin = objRespuestaValidarQR.ListExcepcionResult == null || !objRespuestaValidarQR.ListExcepcionResult.Any() ? DesencriptarDatos(objClienteValidarPin.Pin) : objClienteValidarPin.Pin;
                objClienteDatosPin.vchUsuario = objClienteValidarPin.vchUsuario;
                objClienteDatosPin.ListadoPropiedades = objClienteValidarPin.ListadoPropiedades;
                objRespuestaValidarQR.ClienteDatosPin = objClienteDatosPin;

            }
            catch (Exception ex)
            {
                _objComponenteValidacionesResponseResult.AgregarMensajeValidacion("7065");
                Bitacora.Escribir(HostingEnvironment.ApplicationPhysicalPath + @"LogGenerarPin.log", ex.Message);
                objRespuestaValidarQR.ListExcepcionResult = _objComponenteValidacionesResponseResult.ListExcepcionResult;
                GpinLogError LogEntity = new GpinLogError();
                LogEntity.Usuario = "UserValidarQR";
                LogEntity.Metodo = System.Reflection.MethodBase.GetCurrentMethod().Name;
                LogEntity.MensajeError = ex.Message;
                LogEntity.FechadeCreacion = DateTime.Now;
                _objLogErrores.InsertarLogErrores(LogEntity);

            }

            return objRespuestaValidarQR;
        }

        /// <summary>
        /// Looks up the per-system security key. A key that is null, empty or shorter than 8
        /// characters adds 7070 and throws with a "CapaDatos::" prefix. Because a code is now
        /// present, GenerarPin's catch keeps 7070 instead of adding 7064. The cipher still needs a
        /// key of 16, 24 or 32 ASCII bytes, and other lengths throw in CreateEncryptor.
        /// </summary>
        private string EncriptarRequestQR(GpinClienteValidarPin objClienteValidaPin)
        {
            MethodBase metodo = new StackFrame().GetMethod();
            var vchLlaveSeguridad = _objConfiguracionQR.ObtenerLlaveSeguridadNeg(objClienteValidaPin.SistemaId);
            if (string.IsNullOrEmpty(vchLlaveSeguridad) || vchLlaveSeguridad.Length < 8)
            {
                _objComponenteValidacionesResponseResult.AgregarMensajeValidacion("7070");
                throw new Exception("CapaDatos:: Error presentado en el método: " + metodo.Name + ".");
            }

            return EncriptarDatos(JsonConvert.SerializeObject(objClienteValidaPin), vchLlaveSeguridad);
        }

        /// <summary>
        /// Decodes the Base64 wrapper, reads IdSistema to fetch that system's key, and decrypts
        /// Codigo back to the JSON of the validation request.
        /// </summary>
        private string DesencriptarRequestQR(string strBase)
        {
            var obSeguridad = JsonConvert.DeserializeObject<GpinSeguridad>(Encoding.UTF8.GetString(Convert.FromBase64String(strBase)));
            var vchLlaveSeguridad = _objConfiguracionQR.ObtenerLlaveSeguridadNeg(obSeguridad.IdSistema);

            return DesencriptarDatos(obSeguridad.Codigo, vchLlaveSeguridad);
        }


        /// <summary>
        /// Stores a PIN supplied by the caller as the client's current PIN. The request is copied
        /// into a GpinClientePin with MedioEnvioId 1 and placeholder medio text, without
        /// properties. After validation, the PIN is encrypted, earlier PINs are set to INACTIVO,
        /// the expiry rule is attached and the report is inserted, returning 7071. Exceptions are
        /// classified the same way as in GenerarPin.
        /// </summary>
        public GpinResponseResult MigrarPin(GpinMigracionPin objMigracionPin, string strGuidTraceParent)
        {
            GpinResponseResult objGpinRespuestaMigrarPin = new GpinResponseResult();
            GpinClientePin objGpinClientePin = new GpinClientePin();
            objGpinClientePin.ClienteId = objMigracionPin.ClienteId;
            objGpinClientePin.SistemaId = objMigracionPin.SistemaId;
            objGpinClientePin.OperacionId = objMigracionPin.OperacionId;
            objGpinClientePin.Pin = objMigracionPin.Pin;
            objGpinClientePin.vchUsuario = objMigracionPin.vchUsuario;
            objGpinClientePin.MedioEnvioId = 1;
            objGpinClientePin.vchDatoMedioEnvio = "Sin datos por migración";
            objGpinClientePin.Imei = objMigracionPin.Imei;

            // Runs outside the try block, so exceptions from the validation lookups reach the
            // caller. Only the accumulated codes decide whether migration proceeds.
            ValidarDatosEntradaMigracionPin(objGpinClientePin);

            if (_objComponenteValidacionesResponseResult.ListExcepcionResult == null || !_objComponenteValidacionesResponseResult.ListExcepcionResult.Any())
            {
                try
                {
                    string strPinEncriptado = EncriptarDatos(objGpinClientePin.Pin);
                    objGpinClientePin.Pin = strPinEncriptado;

                    GpinSistemaOperacion objSistemaOperacion = new GpinSistemaOperacion()
                    {
                        ISistemaId = objGpinClientePin.SistemaId,
                        IOperacionId = objGpinClientePin.OperacionId
                    };

                    // A missing sistema-operación id makes int.Parse throw a FormatException,
                    // which the catch classifies as 7019.
                    int intSistemaOperacionId = int.Parse(Convert.ToString(_objClientSistemaOperacionNeg.ObtenerISistemaOperacionId(objSistemaOperacion)));
                    objSistemaOperacion.ISistemaOperacionId = intSistemaOperacionId;

                    GpinClienteValidarPin objGpinClienteValidarPin = new GpinClienteValidarPin()
                    {
                        ClienteId = objGpinClientePin.ClienteId,
                        SistemaId = (long)objGpinClientePin.SistemaId,
                        OperacionId = (long)objGpinClientePin.OperacionId,
                        Imei = objGpinClientePin.Imei,
                        vchUsuario = objGpinClientePin.vchUsuario,
                        ListadoPropiedades = objGpinClientePin.ListadoPropiedades
                    };

                    GpinEstadoPin objGpinEstadoPinRequest = _objClientEstadoPiNeg.ObtenerEstadosPinxNombre("INACTIVO");
                    objGpinClienteValidarPin.EstadoId = objGpinEstadoPinRequest.IEstadoPinId;


                    // Inactivation runs before IngresarReporte, so it can only affect PINs that
                    // existed before this migration.
                    _objClienteneg.ActualizarEstadoPin(objGpinClienteValidarPin, blnCountObligatorias);

                    GpinSistemaOperacion requestSistemaOperacion = new GpinSistemaOperacion()
                    {
                        ISistemaId = objGpinClientePin.SistemaId == null ? 0 : objGpinClientePin.SistemaId,
                        IOperacionId = objGpinClientePin.OperacionId == null ? 0 : objGpinClientePin.OperacionId,
                        IEstadoSistemaOperacion = 1
                    };

                    if (_objClientSistemaOperacionNeg.EsPorNumeroIntentosSistemaOperacion(requestSistemaOperacion))
                    {
                        objGpinClientePin.NumeroIntentosExpiracion = _objClientSistemaOperacionNeg.ObtenerNumeroIntentosSistemaOperacion(requestSistemaOperacion);
                    }
                    else
                    {
                        objGpinClientePin.TiempoMinutosExpiracion = _objClientSistemaOperacionNeg.ObtenerTiempoExpiracionSistemaOperacion(requestSistemaOperacion);
                    }

                    // The report id is not used further, because migration stores no properties
                    // and no QR image.
                    _objClienteneg.IngresarReporte(objGpinClientePin);

                    objGpinRespuestaMigrarPin.EsValido = true;
                    objGpinRespuestaMigrarPin.MensajeResult = _objComponenteValidacionesResponseResult.AgregarMensajeDinamico("7071","");

                }
                catch (Exception ex)
                {
                    objGpinRespuestaMigrarPin.EsValido = false;

                    if (_objComponenteValidacionesResponseResult.ListExcepcionResult == null || !_objComponenteValidacionesResponseResult.ListExcepcionResult.Any())
                    {
                        // Same classification as in GenerarPin: a "CapaDatos" prefix before ':' or
                        // "ORA" before '-' gives 7064, and anything else gives 7019.
                        string strCapaErrprAplicacion = ex.Message.Split(":".ToCharArray())[0];
                        string ORA = ex.Message.Split("-".ToCharArray())[0];

                        if (strCapaErrprAplicacion == "CapaDatos" || ORA == "ORA")
                        {
                            _objComponenteValidacionesResponseResult.AgregarMensajeValidacion("7064");
                        }
                        else
                        {
                            _objComponenteValidacionesResponseResult.AgregarMensajeValidacion("7019");

                        }
                    }

                    Bitacora.Escribir(HostingEnvironment.ApplicationPhysicalPath + @"LogGenerarPin.log", ex.Message);
                    objGpinRespuestaMigrarPin.ListExcepcionResult = _objComponenteValidacionesResponseResult.ListExcepcionResult;

                    GpinLogError LogEntity = new GpinLogError();
                    LogEntity.Usuario = objGpinClientePin.vchUsuario;
                    LogEntity.Metodo = System.Reflection.MethodBase.GetCurrentMethod().Name;
                    LogEntity.MensajeError = ex.Message;
                    LogEntity.FechadeCreacion = DateTime.Now;
                    _objLogErrores.InsertarLogErrores(LogEntity);
                }
            }
            else
            {
                objGpinRespuestaMigrarPin.EsValido = false;
                objGpinRespuestaMigrarPin.MensajeResult = "NoEsValido";
                objGpinRespuestaMigrarPin.ListExcepcionResult = _objComponenteValidacionesResponseResult.ListExcepcionResult;
            }
            return objGpinRespuestaMigrarPin;
        }

    }
}
