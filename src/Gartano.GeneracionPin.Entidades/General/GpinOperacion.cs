/*
 * Data contract GPinOperacion for an operation row, with every member optional. IRequiereImei is a
 * nullable bool, so when it is absent it is neither true nor false.
 */
using System;
using System.Runtime.Serialization;

namespace Gartano.GeneracionPin.Entidades.General
{
    [Serializable]
    [DataContract]
    public class GPinOperacion
    {
        [DataMember()]
        public Nullable<long> IOperacionId { get; set; }

        [DataMember()]
        public string VchNombreOperacion { get; set; }

        [DataMember()]
        public Nullable<bool> IRequiereImei { get; set; }

        [DataMember()]
        public Nullable<int> IEstadoOperacion { get; set; }

        [DataMember()]
        public Nullable<DateTime> DtFechaCreacion { get; set; }
    }
}
