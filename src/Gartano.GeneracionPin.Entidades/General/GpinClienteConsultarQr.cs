/*
 * Data contract whose only serialized member is the required string GpinClientePin.
 */
using System;
using System.Runtime.Serialization;

namespace Gartano.GeneracionPin.Entidades.General
{
    [Serializable]
    [DataContract]
    public class GpinClienteConsultarQr
    {
        [DataMember(IsRequired = true)]
        public string GpinClientePin { get; set; }
    }
}
