/*
 * Plain pair of a nullable system id and a code string.
 */
using System;

namespace Gartano.GeneracionPin.Entidades.General
{ 
    public class GpinSeguridad
    {
        public Nullable<long> IdSistema { get; set; }
        public string Codigo { get; set; }
    }
}
