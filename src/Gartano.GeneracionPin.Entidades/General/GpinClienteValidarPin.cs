/*
 * PIN validation request contract. ClienteId, SistemaId, OperacionId, Pin and vchUsuario are
 * required on the wire, while Imei and ListadoPropiedades are optional.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Gartano.GeneracionPin.Entidades.General
{
    [Serializable]
    [DataContract]
    public class GpinClienteValidarPin
    {
        [DataMember(IsRequired = true)]
        public string ClienteId { get; set; }
        [DataMember(IsRequired = true)]
        public Nullable<long> SistemaId { get; set; }
        [DataMember(IsRequired = true)]
        public Nullable<long> OperacionId { get; set; }
        [DataMember]
        public Nullable<long> Imei { get; set; }
        [DataMember(IsRequired = true)]
        public string Pin { get; set; }
        [DataMember(IsRequired = true)]
        public string vchUsuario { get; set; }
        /// <summary>
        /// Not a DataMember, so it is null after deserialization until set in code;
        /// SentenciaPropiedades below behaves the same way.
        /// </summary>
        public Nullable<long> EstadoId { get; set; }
        [DataMember]
        public List<Propiedad> ListadoPropiedades { get; set; }
        public GpinSentenciaPropiedades SentenciaPropiedades { get; set; }
    }
}
