using System;
using System.Runtime.Serialization; 

namespace Gartano.GeneracionPin.Entidades.General
{
    /// <summary>
    /// Every member is optional on the contract. ConfiguracionId and FechaCreacion read 0 and
    /// DateTime.MinValue when absent.
    /// </summary>
    [Serializable]
    [DataContract]
    public class GpinConfiguracion
    {
        //Codigo de la configuracion
        [DataMember]
        public long ConfiguracionId { get; set; }
        //Visualización grafica
        [DataMember]
        public string Nombre { get; set; }
        //Obervaciones 
        [DataMember]
        public string Descripcion { get; set; }
        // propiedad que tendra la configuracion 
        [DataMember]
        public string Valor { get; set; }
        //fecha de creacion 
        [DataMember]
        public DateTime FechaCreacion { get; set; }
    }
}
