/*
 * Plain record GPinPropiedades with a nullable id, name, state text and creation date, and no
 * serialization attributes.
 */
using System;

namespace Gartano.GeneracionPin.Entidades.General
{
    public class GPinPropiedades
    { 
        public Nullable<int> IIDPROPIEDADES { get; set; }
        public string VCHNOMBRE { get; set; }
        public string VCHESTADO { get; set; }
        public Nullable<DateTime> DTFECHACREACION { get; set; }
    }
}
