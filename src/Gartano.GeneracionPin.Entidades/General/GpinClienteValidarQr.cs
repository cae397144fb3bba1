/*
 * Data contract whose only serialized member is the required string GpinClient.
 */
using System;
using System.Runtime.Serialization;

namespace Gartano.GeneracionPin.Entidades.General
{
    [Serializable]
    [DataContract]
    public class GpinClienteValidarQr
    {
        [DataMember(IsRequired = true)]
        public string GpinClient { get; set; }
    }
}
