using System;
using System.Runtime.Serialization; 

namespace Gartano.GeneracionPin.Entidades.General
{
    /// <summary>
    /// Widths, margins, colours and the complexity level are plain strings, so nothing here checks
    /// that they parse. Both ids are nullable and are written as nil when unset.
    /// </summary>
    [Serializable]
    [DataContract]
    public class GpinConfiguracionQR
    {
        //Codigo del QR
        [DataMember]
        public long? IIdConfiguracionQR { get; set; }
        //codigo del sistema y codigo de la operacion
        [DataMember]
        public long? ISistemaOperacionId { get; set; }
        // propiedad que tendra el color de la letra del pieQR
        [DataMember]
        public string VColorLetra { get; set; }
        //propiedad que tendra el color del fondoPieQR
        [DataMember]
        public string VColorFondo { get; set; }
        //propiedad que tendra el ancho del pieQR
        [DataMember]
        public string VAncho { get; set; }
        //propiedad que tendra el margen Izq-Izq pieQR
        [DataMember]
        public string VMargenIzq { get; set; }
        //propiedad que tendra el margen Der-Der del pieQR
        [DataMember]
        public string VMargenDer { get; set; }
        //propiedad que tendra el margen superior del pieQR
        [DataMember]
         public string VMargenSup { get; set; }
        //propiedad que tendra el margen inferior del pieQR
        [DataMember]
        public string VMargenInf { get; set; }
        //propiedad que tendra el nivel de complejidad del QR
        [DataMember]
        public string VNivelComplejidad { get; set; }
        //propiedad que tendra el mensaje de pieQR
        [DataMember]
        public string VMensajeSms { get; set; }
        //propiedad que tendra el mensaje de pieQR
        [DataMember]
        public string VMensajeEMail { get; set; }
    }
}
