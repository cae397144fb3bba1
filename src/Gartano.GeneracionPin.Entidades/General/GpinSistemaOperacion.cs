/*
 * Settings contract for a system-operation pairing, covering PIN length, a numeric flag, expiry by
 * attempts and minutes, generation and block range pairs and a communication type. INotificacion,
 * IIdTipoGeneracion, IRstaConsecutivo and the template and subject strings carry no DataMember.
 * Those members are not serialized and remain null after deserialization.
 */
using System;
using System.Runtime.Serialization;

namespace Gartano.GeneracionPin.Entidades.General
{
    [Serializable]
    [DataContract]
    public class GpinSistemaOperacion
    {
        [DataMember()]
        public Nullable<long> ISistemaOperacionId { get; set; }

        [DataMember()]
        public Nullable<long> ISistemaId { get; set; }

        [DataMember()]
        public Nullable<long> IOperacionId { get; set; }

        /// <summary>
        /// This is a nullable int rather than a bool, so values other than 0 and 1 deserialize
        /// without error.
        /// </summary>
        [DataMember()]
        public Nullable<int> EsPinNumerico { get; set; }
        
        [DataMember()]
        public Nullable<long> INumeroIntentosExpiracion { get; set; }

        [DataMember()]
        public Nullable<long> ITiempoMinutosExpiracion { get; set; }

        [DataMember()]
        public Nullable<int> IEstadoSistemaOperacion { get; set; }

        [DataMember()]
        public Nullable<DateTime> DtFechaCreacion { get; set; }

        [DataMember()]
        public Nullable<int> ILongitudPin { get; set; }

        [DataMember()]
        public Nullable<int> ICantidadMaxima { get; set; }

        /// <summary>
        /// Generation and block settings come in Rango and RangoValor pairs. Each half is nullable
        /// on its own, so one can be set without the other.
        /// </summary>
        [DataMember()]
        public Nullable<int> IRangoGeneracion { get; set; }

        [DataMember()]
        public Nullable<int> IRangoGeneracionValor { get; set; }

        [DataMember()]
        public Nullable<int> IRangoBloqueo { get; set; }

        [DataMember()]
        public Nullable<int> IRangoBloqueoValor { get; set; }

        public Nullable<int> INotificacion { get; set; }

        public Nullable<int> IIdTipoGeneracion { get; set; }

        [DataMember()] 
        public string VCHCommunicationType { get; set; }

        public Nullable<int> IRstaConsecutivo { get; set; }

        public string VPlantillaSms { get; set; }

        public string VPlantillaSmtp { get; set; }

        public string VSubject { get; set; }
    }
}
