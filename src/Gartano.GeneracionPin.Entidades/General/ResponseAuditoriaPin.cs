/*
 * Audit result contract that adds a Traceability list at Order 4 to the usual validity, message
 * and exception list.
 */
using Gartano.GeneracionPin.Entidades.Data;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Gartano.GeneracionPin.Entidades.General
{
    [Serializable]
    [DataContract]
    public class ResponseAuditoriaPin
    {
        private List<ExcepcionResult> excepcionResult;

        /// <summary>
        /// Only the exception list is created here; ListTraceabilityResult has no initializer and
        /// stays null until assigned.
        /// </summary>
        public ResponseAuditoriaPin()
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

        [DataMember(Order = 4)]
        public List<Traceability> ListTraceabilityResult { get; set; }

    }
}
