/*
 * Exposes the PIN and QR operations as a WCF service in which every method follows one wrapper
 * pattern: make a 32-character transaction id, record the serialized request through the
 * traceability component, hand the request to ServicioGeneracionPin, record the serialized
 * response, and return it. Any exception along that path, including one thrown by a trace write,
 * is written to LogGenerarPin.log in the application folder and turned into an invalid result that
 * carries one validation code. Because of the PerCall behavior, each call works with its own
 * copies of the two instance fields.
 */
using System;
using System.Reflection;
using System.Diagnostics;
using System.Configuration;
using System.ServiceModel;

using Gartano.GeneracionPin.Negocio.Servicio;
using Gartano.GeneracionPin.Negocio.General;
using Newtonsoft.Json;
using Gartano.GeneracionPin.Entidades.General;
using Gartano.GeneracionPin.Entidades.Enums;
using System.Web.Hosting;

namespace Gartano.GeneracionPin.Servicio
{
    /// <summary>
    /// PerCall gives every operation a new service instance, so both fields below are constructed
    /// again for each request rather than shared across clients.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerCall)]
    public class GeneracionPinWS : IGeneracionPin
    {
        /// <summary>
        /// Trace writer configured with the LEVELLOG app setting; every operation calls it twice
        /// under the same transaction id, once with the request and once with the response.
        /// </summary>
        GpinTraceabilityNeg GpinTraceabilityNeg = new GpinTraceabilityNeg(ConfigurationManager.AppSettings["LEVELLOG"]);
        /// <summary>
        /// Receives the validation code chosen in a catch block; its ListExcepcionResult is then
        /// copied into the error reply.
        /// </summary>
        GpinResponseResultNeg componenteValidacionesResponseResult = new GpinResponseResultNeg();

        /// <summary>
        /// Queries QR data; on failure it returns code 7066 unless the error message points to the
        /// data layer or the database, which gives 7064.
        /// </summary>
        public GpinResponseResult ConsultarQR(GpinClienteConsultarQr ConsultaQR){
            GpinResponseResult gpinResponseResult = null;
            // The current stack frame supplies the method name, so trace entries read
            // "CapaServicio::ConsultarQR".
            var method = new StackFrame().GetMethod();
            // A Guid formatted without dashes gives a 32-hex-character id that ties the request
            // and response trace entries together.
            var transactionId = Guid.NewGuid().ToString().Replace("-", "");
            try
            {
                // The request is recorded before the business call, so it is traced even when that
                // call throws.
                GpinTraceabilityNeg.InsertTraceabilityNg(transactionId, Convert.ToInt32(GeneracionPinEnums.eLevelTraceability.InOut), "CapaServicio::" + method.Name, GeneracionPinEnums.eTypeTraceability.Request.ToString(),  "000", JsonConvert.SerializeObject(ConsultaQR));
                gpinResponseResult = new ServicioGeneracionPin().ConsultarQR(ConsultaQR);
                GpinTraceabilityNeg.InsertTraceabilityNg(transactionId, Convert.ToInt32(GeneracionPinEnums.eLevelTraceability.InOut), "CapaServicio::" + method.Name, GeneracionPinEnums.eTypeTraceability.Responde.ToString(),  "000", JsonConvert.SerializeObject(gpinResponseResult));

                return gpinResponseResult;
            }
            catch (Exception exc)
            {
                // Only the exception message is logged, not its type or stack trace.
                Bitacora.Escribir(HostingEnvironment.ApplicationPhysicalPath + "LogGenerarPin.log", exc.Message);

                // The error is classified by message prefix. Split always returns at least one
                // element, so [0] is the text before the first separator, or the whole message if
                // there is none. Example: "CapaDatos: timeout" gives parametro "CapaDatos" and
                // "ORA-00942 ..." gives mensajeBD "ORA", and either one selects 7064; "Valor nulo"
                // matches neither and selects 7066.
                var parametro = exc.Message.Split(":".ToCharArray())[0];
                var mensajeBD = exc.Message.Split("-".ToCharArray())[0];

                // A new result replaces any value the business call already returned, which is set
                // at this point when only the response trace write failed.
                gpinResponseResult = new GpinResponseResult();
                gpinResponseResult.EsValido = false;
                componenteValidacionesResponseResult.AgregarMensajeValidacion(parametro == "CapaDatos" || mensajeBD == "ORA" ? "7064" : "7066");
                gpinResponseResult.ListExcepcionResult = componenteValidacionesResponseResult.ListExcepcionResult;

                return gpinResponseResult;
            }
        }

        /// <summary>
        /// Generates a PIN with the same wrapper; unlike ConsultarQR, the transaction id is also
        /// passed to ServicioGeneracionPin.GenerarPin.
        /// </summary>
        public GpinResponseResult GenerarPin(GpinClientePin clientePin)
        {
            GpinResponseResult gpinResponseResult = null;
            var method = new StackFrame().GetMethod();
            var transactionId = Guid.NewGuid().ToString().Replace("-", "");
            try
            {
                GpinTraceabilityNeg.InsertTraceabilityNg(transactionId, Convert.ToInt32(GeneracionPinEnums.eLevelTraceability.InOut), "CapaServicio::" + method.Name, GeneracionPinEnums.eTypeTraceability.Request.ToString(),  "000", JsonConvert.SerializeObject(clientePin));
                gpinResponseResult = new ServicioGeneracionPin().GenerarPin(clientePin, transactionId);
                GpinTraceabilityNeg.InsertTraceabilityNg(transactionId, Convert.ToInt32(GeneracionPinEnums.eLevelTraceability.InOut), "CapaServicio::" + method.Name, GeneracionPinEnums.eTypeTraceability.Responde.ToString(),  "000", JsonConvert.SerializeObject(gpinResponseResult));

                return gpinResponseResult;
            }
            catch (Exception exc)
            {
                Bitacora.Escribir(HostingEnvironment.ApplicationPhysicalPath + "LogGenerarPin.log", exc.Message);
                
                var parametro = exc.Message.Split(":".ToCharArray())[0];
                var mensajeBD = exc.Message.Split("-".ToCharArray())[0];

                gpinResponseResult = new GpinResponseResult();
                gpinResponseResult.EsValido = false;
                // Errors that do not match the data-layer prefixes map to 7019, the same fallback
                // code MigrarPin uses.
                componenteValidacionesResponseResult.AgregarMensajeValidacion(parametro == "CapaDatos" || mensajeBD == "ORA" ? "7064" : "7019");
                gpinResponseResult.ListExcepcionResult = componenteValidacionesResponseResult.ListExcepcionResult;
                return gpinResponseResult;
            }
        }

        /// <summary>
        /// Validates a PIN with the same wrapper; its fallback code is 7022.
        /// </summary>
        public GpinResponseResult ValidarPin(GpinClienteValidarPin clienteValidarPin)
        {
            GpinResponseResult gpinResponseResult = null;
            var method = new StackFrame().GetMethod();
            var transactionId = Guid.NewGuid().ToString().Replace("-", "");
            try
            {
                GpinTraceabilityNeg.InsertTraceabilityNg(transactionId, Convert.ToInt32(GeneracionPinEnums.eLevelTraceability.InOut), "CapaServicio::" + method.Name, GeneracionPinEnums.eTypeTraceability.Request.ToString(),  "000", JsonConvert.SerializeObject(clienteValidarPin));
                gpinResponseResult = new ServicioGeneracionPin().ValidarPin(clienteValidarPin);
                GpinTraceabilityNeg.InsertTraceabilityNg(transactionId, Convert.ToInt32(GeneracionPinEnums.eLevelTraceability.InOut), "CapaServicio::" + method.Name, GeneracionPinEnums.eTypeTraceability.Responde.ToString(),  "000", JsonConvert.SerializeObject(gpinResponseResult));

                return gpinResponseResult;
            }
            catch (Exception exc)
            {
                Bitacora.Escribir(HostingEnvironment.ApplicationPhysicalPath + "LogGenerarPin.log", exc.Message);
                
                var parametro = exc.Message.Split(":".ToCharArray())[0];
                var mensajeBD = exc.Message.Split("-".ToCharArray())[0];

                gpinResponseResult = new GpinResponseResult();
                gpinResponseResult.EsValido = false;
                componenteValidacionesResponseResult.AgregarMensajeValidacion(parametro == "CapaDatos" || mensajeBD == "ORA" ? "7064" : "7022");
                gpinResponseResult.ListExcepcionResult = componenteValidacionesResponseResult.ListExcepcionResult;

                return gpinResponseResult;
            }
        }

        /// <summary>
        /// Validates a QR code and returns the QR-specific result type; its fallback code is 7065.
        /// </summary>
        public GpinReponseValidarQR ValidarQR(GpinClienteValidarQr clienteValidarQr)
        {
            GpinReponseValidarQR gpinReponseValidarQR = null;
            var method = new StackFrame().GetMethod();
            var transactionId = Guid.NewGuid().ToString().Replace("-", "");
            try
            {
                GpinTraceabilityNeg.InsertTraceabilityNg(transactionId, Convert.ToInt32(GeneracionPinEnums.eLevelTraceability.InOut), "CapaServicio::" + method.Name, GeneracionPinEnums.eTypeTraceability.Request.ToString(),  "000", JsonConvert.SerializeObject(clienteValidarQr));
                gpinReponseValidarQR = new ServicioGeneracionPin().ValidarQR(clienteValidarQr);
                GpinTraceabilityNeg.InsertTraceabilityNg(transactionId, Convert.ToInt32(GeneracionPinEnums.eLevelTraceability.InOut), "CapaServicio::" + method.Name, GeneracionPinEnums.eTypeTraceability.Responde.ToString(),  "000", JsonConvert.SerializeObject(gpinReponseValidarQR));

                return gpinReponseValidarQR;
            }
            catch (Exception exc)
            {
                Bitacora.Escribir(HostingEnvironment.ApplicationPhysicalPath + "LogGenerarPin.log", exc.Message);

                var parametro = exc.Message.Split(":".ToCharArray())[0];
                var mensajeBD = exc.Message.Split("-".ToCharArray())[0];

                // The error reply is built with the same QR result type so it still matches the
                // declared return type.
                gpinReponseValidarQR = new GpinReponseValidarQR();
                gpinReponseValidarQR.EsValido = false;
                componenteValidacionesResponseResult.AgregarMensajeValidacion(parametro == "CapaDatos" || mensajeBD == "ORA" ? "7064" : "7065");
                gpinReponseValidarQR.ListExcepcionResult = componenteValidacionesResponseResult.ListExcepcionResult;

                return gpinReponseValidarQR;
            }
        }

        /// <summary>
        /// Queries the PIN audit. It differs from the other operations in two ways: the response
        /// trace records a reduced copy of the result, and a failure reply also sets MensajeResult.
        /// </summary>
        public ResponseAuditoriaPin ConsultaAuditoria(RequestAuditoriaPin requestAuditoriaPin)
        {
            // Both objects are created up front; the business call then replaces
            // responseAuditoriaPin.
            ResponseAuditoriaPin responseAuditoriaPin = new ResponseAuditoriaPin();

            GpinResponseResult gpinResponseResult = new GpinResponseResult();

            var method = new StackFrame().GetMethod();
            var transactionId = Guid.NewGuid().ToString().Replace("-", "");
            try
            {
                GpinTraceabilityNeg.InsertTraceabilityNg(transactionId, Convert.ToInt32(GeneracionPinEnums.eLevelTraceability.InOut), "CapaServicio::" + method.Name, GeneracionPinEnums.eTypeTraceability.Request.ToString(), "000", JsonConvert.SerializeObject(requestAuditoriaPin));

                responseAuditoriaPin = new ServicioGeneracionPin().ConsultaAuditoria(requestAuditoriaPin);

                // Only the status, message and exception list are copied into gpinResponseResult,
                // and that copy, not the full audit response, is what the response trace records.
                // If the business call returns null, this line throws and the catch block handles
                // it.
                gpinResponseResult.EsValido = responseAuditoriaPin.EsValido;
                gpinResponseResult.MensajeResult = responseAuditoriaPin.MensajeResult;
                gpinResponseResult.ListExcepcionResult = responseAuditoriaPin.ListExcepcionResult;

                GpinTraceabilityNeg.InsertTraceabilityNg(transactionId, Convert.ToInt32(GeneracionPinEnums.eLevelTraceability.InOut), "CapaServicio::" + method.Name, GeneracionPinEnums.eTypeTraceability.Responde.ToString(), "000", JsonConvert.SerializeObject(gpinResponseResult));

                return responseAuditoriaPin;
            }
            catch (Exception exc)
            {
                Bitacora.Escribir(HostingEnvironment.ApplicationPhysicalPath + "LogGenerarPin.log", exc.Message);

                var parametro = exc.Message.Split(":".ToCharArray())[0];
                var mensajeBD = exc.Message.Split("-".ToCharArray())[0];

                responseAuditoriaPin = new ResponseAuditoriaPin();
                responseAuditoriaPin.EsValido = false;
                // Unlike the other operations, the failure reply also carries the text
                // "NoesValido" in MensajeResult.
                responseAuditoriaPin.MensajeResult = "NoesValido";
                componenteValidacionesResponseResult.AgregarMensajeValidacion(parametro == "CapaDatos" || mensajeBD == "ORA" ? "7064" : "7055");
                responseAuditoriaPin.ListExcepcionResult = componenteValidacionesResponseResult.ListExcepcionResult;

                return responseAuditoriaPin;
            }
        }

        /// <summary>
        /// Migrates a PIN; like GenerarPin, it passes the transaction id to the business layer and
        /// uses the same fallback code, 7019.
        /// </summary>
        public GpinResponseResult MigrarPin(GpinMigracionPin clientePin)
        {
            GpinResponseResult gpinResponseResult = null;
            var method = new StackFrame().GetMethod();
            var transactionId = Guid.NewGuid().ToString().Replace("-", "");
            try
            {
                GpinTraceabilityNeg.InsertTraceabilityNg(transactionId, Convert.ToInt32(GeneracionPinEnums.eLevelTraceability.InOut), "CapaServicio::" + method.Name, GeneracionPinEnums.eTypeTraceability.Request.ToString(), "000", JsonConvert.SerializeObject(clientePin));
                gpinResponseResult = new ServicioGeneracionPin().MigrarPin(clientePin, transactionId);
                GpinTraceabilityNeg.InsertTraceabilityNg(transactionId, Convert.ToInt32(GeneracionPinEnums.eLevelTraceability.InOut), "CapaServicio::" + method.Name, GeneracionPinEnums.eTypeTraceability.Responde.ToString(), "000", JsonConvert.SerializeObject(gpinResponseResult));

                return gpinResponseResult;
            }
            catch (Exception exc)
            {
                Bitacora.Escribir(HostingEnvironment.ApplicationPhysicalPath + "LogGenerarPin.log", exc.Message);

                var parametro = exc.Message.Split(":".ToCharArray())[0];
                var mensajeBD = exc.Message.Split("-".ToCharArray())[0];

                gpinResponseResult = new GpinResponseResult();
                gpinResponseResult.EsValido = false;
                componenteValidacionesResponseResult.AgregarMensajeValidacion(parametro == "CapaDatos" || mensajeBD == "ORA" ? "7064" : "7019");
                gpinResponseResult.ListExcepcionResult = componenteValidacionesResponseResult.ListExcepcionResult;

                return gpinResponseResult;
            }
        }
    }
}
