/*
 * General result contract that serializes validity, message and a list of ExcepcionResult entries
 * in that order. ExcepcionResult sends only Codigo and Descripcion, while ValidacionMsgId and
 * CodigoInterno stay off the wire.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Gartano.GeneracionPin.Entidades.General
{
    [Serializable]
    [DataContract]
    public class GpinResponseResult
    {
        private List<ExcepcionResult> excepcionResult;

        /// <summary>
        /// Starting with an empty list lets callers add errors directly. Deserialization bypasses
        /// this constructor, so the list then reflects the message and may be null.
        /// </summary>
        public GpinResponseResult()
        {
            excepcionResult = new List<ExcepcionResult>();
        }

        [DataMember(Order = 1)]
        public bool EsValido { get; set; }
        [DataMember(Order = 2)]
        public string MensajeResult { get; set; }
        [DataMember(Order = 3)]
        public List<ExcepcionResult> ListExcepcionResult
        {
            get
            {
                return excepcionResult;
            }
            set
            {
                excepcionResult = value;
            }
        }
    }

    [Serializable]
    [DataContract]
    public class ExcepcionResult
    {
        public Nullable<long> ValidacionMsgId { get; set; }
        public string CodigoInterno { get; set; }
        [DataMember]
        public string Codigo { get; set; }
        [DataMember]
        public string Descripcion { get; set; }
    }
}
