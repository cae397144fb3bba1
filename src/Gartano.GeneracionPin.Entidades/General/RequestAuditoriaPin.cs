/*
 * Plain filter for audit lookups by client, delivery datum, operation, system, method name and
 * optional start date.
 */
using System;
using System.Runtime.Serialization;

namespace Gartano.GeneracionPin.Entidades.General
{
    public class RequestAuditoriaPin
    {
        public string ClienteId { get; set; }
        public string DatoMedioenvio { get; set; }
        public Nullable<long> Operacion { get; set; }
        public Nullable<long> Sistema { get; set; }
        [DataMember(IsRequired = true)]
        public string Metodo { get; set; }
        public Nullable<DateTime> FechaInicial { get; set; }
    }
}
