using System;
using System.Runtime.Serialization; 

namespace Gartano.GeneracionPin.Entidades.General
{
    /// <summary>
    /// AuditoriaId, AccionId and FechadeCreacion are not nullable. If left unset they read 0 or
    /// DateTime.MinValue and are still serialized with those values.
    /// </summary>
    [Serializable]
    [DataContract]
    public class GpinLogAuditoria
    {
        //Codigo de la auditoria
        [DataMember]
        public long AuditoriaId { get; set; }
        //codigo del usuario
        [DataMember]
        public string Usuario { get; set; }
        // propiedad que guarda el codigo de la accion
        [DataMember]
        public int AccionId { get; set; }
        //propiedad que guarda la descripcion de la accion
        [DataMember]
        public string DescripcionAccion { get; set; }
        //propiedad que guarda la entidad
        [DataMember]
        public string Entidad { get; set; }
        //propiedad que guarda la fecha de creacion
        [DataMember]
        public DateTime FechadeCreacion { get; set; }
    }
}
