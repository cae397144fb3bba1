using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using Gartano.GeneracionPin.Entidades.General;
using Gartano.GeneracionPin.Servicio;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Gartano.GeneracionPin.Tests
{
    /// <summary>
    /// Pruebas de los trabajos del servicio contra la pila que levanta scripts/test.sh
    /// (GeneracionPinWS.svc en nginx + fastcgi-mono-server4, con los datos de DatosPrueba.sql).
    /// </summary>
    public class ServicioGeneracionPinTests
    {
        /// <summary>
        /// These system and operation ids must exist in the seeded data. Each operation carries the
        /// rule its name gives, as the assertions show: 905 limits generation and blocks the
        /// client, 906 limits without blocking, 910 has no limit, and so on. 909 is used below as
        /// an operation that gives 7017.
        /// </summary>
        const long Sistema = 901, OpImei = 901, OpNotificado = 902, OpQR = 903, OpPorTiempo = 904,
                   OpLimiteConBloqueo = 905, OpLimiteSinBloqueo = 906, OpPropiedadRequerida = 907, OpNotificadoSinPerfil = 908, OpSinLimite = 910;
        const long Imei = 356938035643809, MedioSms = 1, MedioSmtp = 2;

        /// <summary>
        /// The received-message limit is raised to 10 MB because some responses carry a PNG in
        /// Base64. BasicHttpBinding's default limit of 64 KB may be too small for those.
        /// </summary>
        static readonly IGeneracionPin Servicio = new ChannelFactory<IGeneracionPin>(
            new BasicHttpBinding { MaxReceivedMessageSize = 10 * 1024 * 1024 },
            new EndpointAddress("http://127.0.0.1:8080/GeneracionPinWS.svc")).CreateChannel();

        static readonly string Outbox = Environment.GetEnvironmentVariable("GPIN_OUTBOX") ?? "/tmp/generacionpin/outbox.jsonl";

        /// <summary>
        /// Used only to build random mobile numbers.
        /// </summary>
        static readonly Random Azar = new Random();

        // Solicitud de un cliente nuevo; con medio de envío, a un destino propio y con las propiedades de la notificación
        static GpinClientePin Solicitud(long lngOperacion, long? lngMedio = null)
        {
            // The id is "C" plus 12 hex characters of a new GUID, so each call gets a client with
            // no history.
            string strCliente = "C" + Guid.NewGuid().ToString("N").Substring(0, 12);
            // An IMEI is set only for OpImei. SMS destinations are "3" followed by a 9-digit
            // number, 10 digits in all, which passes the ten-digit check. Any other destination is
            // the lowercase client id at gartano.com.
            var solicitud = new GpinClientePin
            {
                ClienteId = strCliente, SistemaId = Sistema, OperacionId = lngOperacion, Imei = lngOperacion == OpImei ? (long?)Imei : null,
                MedioEnvioId = lngMedio, vchUsuario = "pruebas",
                vchDatoMedioEnvio = lngMedio == MedioSms ? "3" + Azar.Next(100000000, 999999999) : strCliente.ToLower() + "@gartano.com"
            };
            // profileId and communicationOrigin are added only when a delivery medium is given.
            if (lngMedio != null)
                solicitud.ListadoPropiedades = new List<Propiedad>
                {
                    new Propiedad { Nombre = "profileId", Valor = "PERFIL" },
                    new Propiedad { Nombre = "communicationOrigin", Valor = "GPIN" }
                };
            return solicitud;
        }

        /// <summary>
        /// Copies the client, system, operation and IMEI from the request, so the PIN is checked
        /// against the same record GenerarPin created.
        /// </summary>
        static GpinResponseResult Validar(GpinClientePin solicitud, string strPin)
        {
            return Servicio.ValidarPin(new GpinClienteValidarPin
            {
                ClienteId = solicitud.ClienteId, SistemaId = solicitud.SistemaId, OperacionId = solicitud.OperacionId,
                Imei = solicitud.Imei, Pin = strPin, vchUsuario = "pruebas"
            });
        }

        static string[] Codigos(List<ExcepcionResult> lstExcepciones)
        {
            return lstExcepciones.Select(x => x.Codigo).ToArray();
        }

        static string[] Codigos(GpinResponseResult respuesta)
        {
            return Codigos(respuesta.ListExcepcionResult);
        }

        static JObject MensajeEnviado(string strDestino)
        {
            // Reads the whole outbox and takes the last line addressed to this destination.
            // Destinations are unique per request, so it belongs to this test. If no line matches,
            // Last throws InvalidOperationException.
            return File.ReadAllLines(Outbox).Select(JObject.Parse).Last(x => (string)x["customerBox"] == strDestino);
        }

        [Fact]
        public void GenerarPin_SinNotificacion_DaElPinQueValidarPinConfirmaUnaSolaVez()
        {
            var solicitud = Solicitud(OpImei);
            var generado = Servicio.GenerarPin(solicitud);

            Assert.True(generado.EsValido);
            // Without notification, the PIN comes back in MensajeResult as six digits.
            Assert.Matches("^[0-9]{6}$", generado.MensajeResult);
            Assert.True(Validar(solicitud, generado.MensajeResult).EsValido);

            // A PIN validates only once. A second attempt fails with this message.
            var repetido = Validar(solicitud, generado.MensajeResult);
            Assert.False(repetido.EsValido);
            Assert.Equal("El PIN ya fue validado.", repetido.MensajeResult);
        }

        [Theory]
        [InlineData(MedioSms, "SMS")]
        [InlineData(MedioSmtp, "SMTP")]
        public void GenerarPin_Notificado_EnviaElPinAlDestino(long lngMedio, string strCanal)
        {
            var solicitud = Solicitud(OpNotificado, lngMedio);
            // A space, quotes and a backslash are appended to the client id. This checks that the
            // id survives being embedded as JSON text inside the message and arrives unchanged as
            // customerId.
            solicitud.ClienteId += " \"CORP\\A\"";
            Assert.True(Servicio.GenerarPin(solicitud).EsValido);

            var mensaje = MensajeEnviado(solicitud.vchDatoMedioEnvio);
            // A notified PIN is only in the message's variableMap under "$PIN". For this operation
            // it is eight uppercase letters or digits, not six digits.
            string strPin = (string)mensaje["variableMap"]["$PIN"];
            Assert.Equal(strCanal, (string)mensaje["channel"]);
            Assert.Equal(solicitud.ClienteId, (string)mensaje["customerId"]);
            Assert.Matches("^[A-Z0-9]{8}$", strPin);
            Assert.True(Validar(solicitud, strPin).EsValido);
        }

        [Fact]
        public void GenerarPin_QRPorCorreo_AdjuntaUnQRQueValidarQRAcepta()
        {
            var solicitud = Solicitud(OpQR, MedioSmtp);
            Assert.True(Servicio.GenerarPin(solicitud).EsValido);

            // The email attachment is the QR as Base64 PNG. Its decoded text is the payload that
            // ValidarQR accepts and maps back to the client data.
            string strCarga = LectorQR.Leer(Convert.FromBase64String((string)MensajeEnviado(solicitud.vchDatoMedioEnvio)["attachment"]));
            var validado = Servicio.ValidarQR(new GpinClienteValidarQr { GpinClient = strCarga });

            Assert.True(validado.EsValido);
            Assert.Equal(solicitud.ClienteId, validado.ClienteDatosPin.ClienteId);
        }

        [Fact]
        public void ConsultarQR_ConLaLlaveDelEnlaceDevuelveLaImagenGuardada()
        {
            var solicitud = Solicitud(OpQR, MedioSms);
            Assert.True(Servicio.GenerarPin(solicitud).EsValido);

            // For SMS, no image is attached. $TOSHORTURL holds a text with a link, and the key is
            // whatever follows "codigo=", whose 7 characters are skipped.
            string strEnlace = (string)MensajeEnviado(solicitud.vchDatoMedioEnvio)["variableMap"]["$TOSHORTURL"];
            var consulta = Servicio.ConsultarQR(new GpinClienteConsultarQr { GpinClientePin = strEnlace.Substring(strEnlace.IndexOf("codigo=") + 7) });

            Assert.StartsWith("Consulte su código QR http", strEnlace);
            Assert.True(consulta.EsValido);
            // ConsultarQR returns the stored PNG as Base64 in MensajeResult, and its payload must
            // still validate.
            string strCarga = LectorQR.Leer(Convert.FromBase64String(consulta.MensajeResult));
            Assert.True(Servicio.ValidarQR(new GpinClienteValidarQr { GpinClient = strCarga }).EsValido);
        }

        [Fact]
        public void ConsultaAuditoria_DevuelveLasTrazasDeGenerarPinDelCliente()
        {
            var solicitud = Solicitud(OpImei);
            Servicio.GenerarPin(solicitud);

            // FechaInicial is today, so only traces from this run's date are searched. The
            // expected trace is the request, with its own id and no parent.
            var auditoria = Servicio.ConsultaAuditoria(new RequestAuditoriaPin { ClienteId = solicitud.ClienteId, Metodo = "GenerarPin", FechaInicial = DateTime.Today });

            Assert.True(auditoria.EsValido);
            Assert.Contains(auditoria.ListTraceabilityResult, x => x.typeProcess == "Request" && x.dataObject.Contains(solicitud.ClienteId)
                && x.IdProcessTrace != null && x.IdParentProcessTrace == null);
        }

        [Fact]
        public void MigrarPin_GuardaUnPinQueValidarPinConfirma()
        {
            var solicitud = Solicitud(OpImei);
            // MigrarPin stores the given PIN "482913" as the client's PIN, so validating with that
            // exact value must succeed.
            var migrado = Servicio.MigrarPin(new GpinMigracionPin
            {
                ClienteId = solicitud.ClienteId, SistemaId = Sistema, OperacionId = OpImei, Imei = Imei, Pin = "482913", vchUsuario = "pruebas"
            });

            Assert.True(migrado.EsValido);
            Assert.True(Validar(solicitud, "482913").EsValido);
        }

        [Fact]
        public void SolicitudVacia_RespondeElErrorDeCadaTrabajo()
        {
            // A null request gives one code per method. ConsultaAuditoria returns its list on a
            // different response type.
            Assert.Equal(new[] { "7019" }, Codigos(Servicio.GenerarPin(null)));
            Assert.Equal(new[] { "7022" }, Codigos(Servicio.ValidarPin(null)));
            Assert.Equal(new[] { "7019" }, Codigos(Servicio.MigrarPin(null)));
            Assert.Equal(new[] { "7055" }, Codigos(Servicio.ConsultaAuditoria(null).ListExcepcionResult));
        }

        /// <summary>
        /// Each row breaks one input: an empty client gives 7001, IMEI 12345 gives 7013, a bad
        /// email gives 7016, medium 0 gives 7030 and operation 909 gives 7017. Contains is used
        /// because other codes may come with the expected one.
        /// </summary>
        [Theory]
        [InlineData("", OpImei, Imei, null, null, "7001")]
        [InlineData("C1", OpImei, 12345L, null, null, "7013")]
        [InlineData("C1", OpNotificado, null, MedioSmtp, "no-es-correo", "7016")]
        [InlineData("C1", OpNotificado, null, 0L, null, "7030")]
        [InlineData("C1", 909L, null, null, null, "7017")]
        public void GenerarPin_ValidaLosDatosDeEntrada(string strCliente, long lngOperacion, long? lngImei, long? lngMedio, string strDato, string strCodigo)
        {
            var solicitud = Solicitud(lngOperacion, lngMedio);
            solicitud.ClienteId = strCliente;
            solicitud.Imei = lngImei;
            // A null strDato keeps the destination that Solicitud built.
            solicitud.vchDatoMedioEnvio = strDato ?? solicitud.vchDatoMedioEnvio;

            var respuesta = Servicio.GenerarPin(solicitud);

            Assert.False(respuesta.EsValido);
            Assert.Contains(strCodigo, Codigos(respuesta));
        }

        [Fact]
        public void ValidarPin_PinErradoSumaIntentosHastaInactivarlo()
        {
            var solicitud = Solicitud(OpImei);
            Servicio.GenerarPin(solicitud);

            // "000000x" can never match the six-digit PIN. The first two failures give 7043, and
            // the third gives 7042 because the PIN is then inactive.
            Assert.Equal(new[] { "7043" }, Codigos(Validar(solicitud, "000000x")));
            Assert.Equal(new[] { "7043" }, Codigos(Validar(solicitud, "000000x")));
            Assert.Equal(new[] { "7042" }, Codigos(Validar(solicitud, "000000x")));
        }

        [Fact]
        public void ValidarPin_PinVencidoPorMinutos()
        {
            var solicitud = Solicitud(OpPorTiempo);
            var generado = Servicio.GenerarPin(solicitud);

            // Validating right after generation already gives 7044 for this operation, because its
            // time window has passed by then.
            Assert.Equal(new[] { "7044" }, Codigos(Validar(solicitud, generado.MensajeResult)));
        }

        [Fact]
        public void GenerarPin_LimiteDeGeneracionYBloqueo()
        {
            var conBloqueo = Solicitud(OpLimiteConBloqueo);
            Assert.True(Servicio.GenerarPin(conBloqueo).EsValido);
            // With blocking, the first generation over the limit gives 7060 and 7048. Later calls
            // give only 7048, since the client is now blocked.
            Assert.Equal(new[] { "7060", "7048" }, Codigos(Servicio.GenerarPin(conBloqueo)));
            Assert.Equal(new[] { "7048" }, Codigos(Servicio.GenerarPin(conBloqueo)));

            var sinBloqueo = Solicitud(OpLimiteSinBloqueo);
            Assert.True(Servicio.GenerarPin(sinBloqueo).EsValido);
            // Without blocking, going over the limit gives only 7047.
            Assert.Equal(new[] { "7047" }, Codigos(Servicio.GenerarPin(sinBloqueo)));

            Assert.True(Servicio.GenerarPin(Solicitud(OpSinLimite)).EsValido);
        }

        [Fact]
        public void GenerarPin_PropiedadesObligatorias()
        {
            var sinReferencia = Solicitud(OpPropiedadRequerida);
            sinReferencia.ListadoPropiedades = new List<Propiedad>();
            // An empty property list for an operation that requires one gives 7037. A notified
            // operation with null properties gives 7050.
            Assert.Contains("7037", Codigos(Servicio.GenerarPin(sinReferencia)));

            var sinPerfil = Solicitud(OpNotificadoSinPerfil, MedioSms);
            sinPerfil.ListadoPropiedades = null;
            Assert.Contains("7050", Codigos(Servicio.GenerarPin(sinPerfil)));
        }

        [Fact]
        public void QR_CargaQueNoSeDescifra()
        {
            // The path goes five folders up from the test output to the service project's log
            // file. Its size is taken beforehand, or 0 if the file does not exist yet.
            string strBitacora = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../src/Gartano.GeneracionPin.Servicio/LogGenerarPin.log");
            long lngTamano = File.Exists(strBitacora) ? new FileInfo(strBitacora).Length : 0;

            Assert.Equal(new[] { "7066" }, Codigos(Servicio.ConsultarQR(new GpinClienteConsultarQr { GpinClientePin = "no-es-la-llave" })));
            // A key that cannot be decrypted must still append an entry to the log.
            Assert.True(new FileInfo(strBitacora).Length > lngTamano);
            // A Base64 payload that is not a valid encrypted one is rejected by ValidarQR with
            // 7065.
            Assert.Equal(new[] { "7065" }, Codigos(Servicio.ValidarQR(new GpinClienteValidarQr { GpinClient = "bm8gZXMganNvbg==" }).ListExcepcionResult));
        }
    }
}
