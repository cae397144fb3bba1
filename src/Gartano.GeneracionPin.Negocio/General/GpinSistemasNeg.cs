/*
 * Looks up a single system record by passing the given object to the data-access query and
 * returning the first match, or null when nothing comes back.
 */
using Gartano.GeneracionPin.Datos.General;
using Gartano.GeneracionPin.Entidades.General;
using System.Collections.Generic;
using System.Linq;

namespace Gartano.GeneracionPin.Negocio.General
{
    public class GpinSistemasNeg
    {
        GpinSistemasDALC _objGpinSistemasDALC;

        public GpinSistemasNeg()
        {
            _objGpinSistemasDALC = new GpinSistemasDALC();
        }

        public GpinSistema ObtenerSistemaxId(GpinSistema objGpinSistema)
        {
            GpinSistema objGpinSistemaResult = null;
            List<GpinSistema> lstGpinSistemas = _objGpinSistemasDALC.ObtenerTodosSistemas(objGpinSistema);
            // A null list and an empty list both leave the result null, so callers must check for
            // null.
            if (lstGpinSistemas != null && lstGpinSistemas.Any())
            {
                objGpinSistemaResult = lstGpinSistemas.FirstOrDefault();
            }
            return objGpinSistemaResult;
        }
    }
}
