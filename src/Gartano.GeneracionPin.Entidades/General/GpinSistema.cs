/*
 * Data contract for a system row: nullable id, name, state and creation date, each an optional
 * DataMember, so absent members deserialize as null.
 */
using System;
using System.Runtime.Serialization;

namespace Gartano.GeneracionPin.Entidades.General
{
    [Serializable]
    [DataContract]
    public class GpinSistema
    {
        [DataMember()]
        public Nullable<long> ISistemaId { get; set; }

        [DataMember()]
        public string VchNombreSistema { get; set; }

        [DataMember()]
        public Nullable<long> IEstadoSistema { get; set; }

        [DataMember()]
        public Nullable<DateTime> DtFechaCreacion { get; set; }
    }
}
