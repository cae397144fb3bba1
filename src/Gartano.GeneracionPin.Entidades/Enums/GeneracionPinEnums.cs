using Gartano.GeneracionPin.Entidades.Util;

namespace Gartano.GeneracionPin.Entidades.Enums
{
    public class GeneracionPinEnums
    {
        #region Parametros
        /// <summary>
        /// These numbers are the keys the parameters are stored under, not a sequence. There is a
        /// gap from 13 to 19, and URLAPIQR (21) is listed after COMMUNICATIONORIGIN (22).
        /// Renumbering or reordering changes which parameter is read.
        /// </summary>
        public enum ParametersEnum
        {
            [StringValue("BUSTRANSACTIONID")]
            BUSTRANSACTIONID = 1,
            [StringValue("BUSSYSTEM")]
            BUSSYSTEM = 2,
            [StringValue("BUSUSER")]
            BUSUSER = 3,
            [StringValue("BUSPASSWORD")]
            BUSPASSWORD = 4,
            [StringValue("BUSIPAPPLICATION")]
            BUSIPAPPLICATION = 5,
            [StringValue("BUSTRACEABILITYID")]
            BUSTRACEABILITYID = 6,
            [StringValue("CONTROLTRANSACTIONID")]
            CONTROLTRANSACTIONID = 7,
            [StringValue("CONTROLSYSTEM")]
            CONTROLSYSTEM = 8,
            [StringValue("CONTROLUSER")]
            CONTROLUSER = 9,
            [StringValue("CONTROLPASSWORD")]
            CONTROLPASSWORD = 10,
            [StringValue("CONTROLIPAPPLICATION")]
            CONTROLIPAPPLICATION = 11,
            [StringValue("CONTROLTRACEABILITYID")]
            CONTROLTRACEABILITYID = 12,
            [StringValue("PROFILEID")]
            PROFILEID = 20,
            [StringValue("COMMUNICATIONORIGIN")]
            COMMUNICATIONORIGIN = 22,
            [StringValue("URLAPIQR")]
            URLAPIQR = 21,
            [StringValue("PARAMETERNOTIFICACION")]
            PARAMETERNOTIFICACION = 41,
        }
        #endregion
        #region Constants
        public class eConstants
        {
            /// <summary>
            /// The codes are strings, so CODERESULTOK keeps its leading zeros ("000", not 0).
            /// </summary>
            public const string RESULTOK = "OK";
            public const string CODERESULTOK = "000";
            public const string MSGQRDEFAULT = "Consulta su código QR aqui:[@URLQR]";
        }
        #endregion

        #region ELogLevel
        /// <summary>
        /// Nivel de detalle que se traz&aacute;
        /// en un flujo
        /// </summary>
        public enum eLevelTraceability
        {
            /// <summary>
            /// Trazar s&oacute;lo los errores
            /// </summary>
            Errors = 1,
            /// <summary>
            /// Trazar motivo y respuesta del m&eacute;todo
            /// </summary>
            InOut = 2,
            /// <summary>
            /// Trazar toda la informaci&oacute;n del m&eacute;todo
            /// </summary>
            Details = 3
        }
        #endregion

        #region ETypeTraceability
        /// <summary>
        /// Valor que se utiliza en el campo "typeProcess"
        /// </summary>
        public enum eTypeTraceability
        {
            /// <summary>
            /// Registro de trazabilidad para 
            /// un valor en la entrada de acceso
            /// </summary>
            [StringValue("IN")]
            IN = 0,
            /// <summary>
            /// Registro de trazabilidad para
            /// un valor en la salida de acceso
            /// </summary>
            [StringValue("OUT")]
            OUT = 1,
            /// <summary>
            /// Resgitro de trazabilidad indicando
            /// que se produjo una excepción    
            /// </summary>
            [StringValue("ERROR")]
            ERROR = 2,
            /// <summary>
            /// Registro de trazabilidad interno
            /// </summary>
            [StringValue("TRACE")]
            TRACE = 3,
            /// <summary>
            /// Registros de entrada, salida y error que escriben el servicio y EnviarNotificacion
            /// </summary>
            Request = 4,
            /// <summary>
            /// Members 4 to 8 carry no StringValue attribute, unlike 0 to 3. Request/request and
            /// Responde/response are different members, because C# names are case-sensitive. A
            /// case-insensitive parse by name cannot tell them apart.
            /// </summary>
            Responde = 5,
            request = 6,
            response = 7,
            error = 8
        }
        #endregion
    }
}
