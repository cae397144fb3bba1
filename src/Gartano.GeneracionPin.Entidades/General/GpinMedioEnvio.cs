/*
 * Data contract for a delivery channel row; every member is an optional DataMember, so an absent
 * one deserializes as null.
 */
using System;
using System.Runtime.Serialization;

namespace Gartano.GeneracionPin.Entidades.General
{
    [Serializable]
    [DataContract]
    public class GpinMedioEnvio
    {
        [DataMember()]
        public Nullable<long> IMedioEnvioId { get; set; }

        [DataMember()]
        public string VchNombreMedioEnvio { get; set; }

        [DataMember()]
        public Nullable<int> IEstadoMedioEnvio { get; set; }

        [DataMember()]
        public Nullable<DateTime> dtFechaCreacion { get; set; }  
  
    }
}
