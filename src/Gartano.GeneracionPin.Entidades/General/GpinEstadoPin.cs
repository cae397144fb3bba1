/*
 * Data contract for a PIN state row with a nullable id, name and creation date. All three are
 * serialized but optional, so members missing from a message stay null.
 */
using System;
using System.Runtime.Serialization;

namespace Gartano.GeneracionPin.Entidades.General
{
    [Serializable]
    [DataContract]
    public class GpinEstadoPin
    {
        [DataMember]
        public Nullable<int> IEstadoPinId { get; set; }

        [DataMember]
        public string VchNombreEstadoPin { get; set; }

        [DataMember]
        public Nullable<DateTime> DtFechaCreacion { get; set; }
    }
}
