using System;
using System.Runtime.Serialization; 

namespace Gartano.GeneracionPin.Entidades.General
{
    /// <summary>
    /// ErrorId and FechadeCreacion are not nullable, so an unset entry carries 0 and
    /// DateTime.MinValue on the wire.
    /// </summary>
    [Serializable]
    [DataContract]
    public class GpinLogError
    {
        //Codigo del error
        [DataMember]
        public long ErrorId { get; set; }
        //Codigo usuario
        [DataMember]
        public string Usuario { get; set; }
        //propiedad que guarda el metodo
        [DataMember]
        public string Metodo { get; set; }
        // propiedad que guarda el mensaje de error
        [DataMember]
        public string MensajeError { get; set; }
        //propiedad que guarda la fecha del error
        [DataMember]
        public DateTime FechadeCreacion { get; set; }
    }
}
