/*
 * Result contract for QR validation holding a validity flag, a message, an exception list and
 * client PIN data, serialized in Order 1 to 4. The list is created in the constructor, so callers
 * can Add to a new instance directly.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Gartano.GeneracionPin.Entidades.General
{
    [Serializable]
    [DataContract]
    public class GpinReponseValidarQR
    {
        private List<ExcepcionResult> excepcionResult;

        /// <summary>
        /// DataContractSerializer does not run constructors, so in a deserialized instance the list
        /// comes only from the message and is null if the message omits it.
        /// </summary>
        public GpinReponseValidarQR()
        {
            excepcionResult = new List<ExcepcionResult>();
        }
        [DataMember(Order = 1)]
        public bool EsValido { get; set; }
        [DataMember(Order = 2)]
        public string MensajeResult { get; set; }
        [DataMember(Order = 4)]
        public GpinClienteDatosPin ClienteDatosPin { get; set; }

        /// <summary>
        /// Order 3 serializes the list before ClienteDatosPin even though it is declared after it.
        /// </summary>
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

    /// <summary>
    /// Plain class with no contract attributes, carrying the client, system, operation, IMEI, PIN,
    /// user and property list.
    /// </summary>
    public class GpinClienteDatosPin
    {
        public string ClienteId { get; set; }
        public Nullable<long> SistemaId { get; set; }
        public Nullable<long> OperacionId { get; set; }
        public Nullable<long> Imei { get; set; }
        public string Pin { get; set; }
        public string vchUsuario { get; set; }
        public List<Propiedad> ListadoPropiedades { get; set; }
    }
}
