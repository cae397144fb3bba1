/*
 * Plain mutable record for one trace entry, which can point to a parent entry through
 * IdParentProcessTrace; ResponseAuditoriaPin returns lists of these.
 */
using System;

namespace Gartano.GeneracionPin.Entidades.Data
{
    public class Traceability
    {
        public string IdParentProcessTrace { get; set; }
        public string IdProcessTrace { get; set; }
        public string methodInvoked { get; set; }
        public DateTime dateProcess { get; set; }
        public string typeProcess { get; set; }
        public string code { get; set; }
        public string dataObject { get; set; }
    }
}
