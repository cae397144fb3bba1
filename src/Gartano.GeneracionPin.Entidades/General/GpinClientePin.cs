/*
 * Request and working record for a client PIN. Under DataContract serialization only members
 * marked DataMember travel: client id, system, operation, IMEI, delivery channel and datum, user
 * and property list. The PIN, state, attempt counters, expiry and generation settings are not
 * serialized and stay null after deserialization until code assigns them. Only ClienteId,
 * SistemaId, OperacionId and vchUsuario are IsRequired, so a message missing any of them fails to
 * deserialize. Imei, MedioEnvioId, vchDatoMedioEnvio and ListadoPropiedades may be absent and then
 * stay null.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Gartano.GeneracionPin.Entidades.General
{
    [Serializable]
    [DataContract]
    public class GpinClientePin
    {
        // Parametros para registrar en tabla
        public Nullable<long> ClientePinId { get; set; }
        [DataMember(IsRequired = true)]
        public string ClienteId { get; set; }
        [DataMember(IsRequired = true)]
        public Nullable<long> SistemaId { get; set; }
        [DataMember(IsRequired = true)]
        public Nullable<long> OperacionId { get; set; }
        [DataMember]
        public Nullable<long> Imei { get; set; }

        [DataMember(IsRequired = false)]
        public Nullable<long> MedioEnvioId { get; set; }
        [DataMember(IsRequired = false)]
        public string vchDatoMedioEnvio { get; set; }
        // Datos de log
        [DataMember(IsRequired = true)]
        public string vchUsuario { get; set; }
        [DataMember]
        public List<Propiedad> ListadoPropiedades { get; set; }
        // Parametros para consultar tabla
        public Nullable<DateTime> FechadeCreación { get; set; }
        public string Pin { get; set; }
        public Nullable<long> EstadoPin { get; set; }
        public Nullable<int> NumeroIntentos { get; set; }
        public Nullable<long> NumeroIntentosExpiracion { get; set; }
        public Nullable<long> TiempoMinutosExpiracion { get; set; }

        public Nullable<long> LongitudPin { get; set; }
        public Nullable<int> ICantidadMaxima { get; set; }
        public Nullable<int> IRangoGeneracion { get; set; }
        public Nullable<int> IRangoGeneracionValor { get; set; }
        /// <summary>
        /// These three private properties carry no DataMember, so contract serialization never
        /// writes them, and they are not reachable from outside the class.
        /// </summary>
        private string vchSistema { get; set; }
        private string vchOperacion { get; set; }
        private string vchMedioEnvio { get; set; }

        public GpinSentenciaPropiedades SentenciaPropiedades { get; set; }
    }
}
