/*
 * Name and value pair contract in which only Nombre and Valor are serialized, both required. The
 * id, requirement, validation rule and notification members stay null after deserialization.
 */
using System;
using System.Runtime.Serialization;

namespace Gartano.GeneracionPin.Entidades.General
{
    [Serializable]
    [DataContract]
    public class Propiedad
    {
        [DataMember(IsRequired = true)]
        public string Nombre { get; set; }
        [DataMember(IsRequired = true)]
        public string Valor { get; set; }
        public Nullable<int> IdSistemaOperacion { get; set; }
        public Nullable<long> IdPropiedad { get; set; }
        public Nullable<int> Requerido { get; set; }
        public string ReglaValidacion { get; set; }
        public Nullable<int> Notificacion { get; set; }
    }
}
