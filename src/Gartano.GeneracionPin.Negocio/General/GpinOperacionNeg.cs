/*
 * Fetches an operation record by passing the given entity to GpinOperacionDALC and keeping only
 * the first row returned.
 */
using Gartano.GeneracionPin.Datos.General;
using Gartano.GeneracionPin.Entidades.General;
using System.Linq;

namespace Gartano.GeneracionPin.Negocio.General
{
    public class GpinOperacionNeg
    {
        GpinOperacionDALC _objGpinOperacionDALC;
        public GpinOperacionNeg()
        {
            _objGpinOperacionDALC = new GpinOperacionDALC();
        }

        /// <summary>
        /// A null or empty result from the DALC yields null; any rows beyond the first are ignored.
        /// </summary>
        public GPinOperacion ObtenerOperacionxId(GPinOperacion objGPinOperacion)
        {
            GPinOperacion objGPinOperacionRes = null;

            var vdatos = _objGpinOperacionDALC.ObtenerTodosOperacion(objGPinOperacion);
            if (vdatos != null && vdatos.Any())
            {
                objGPinOperacionRes = vdatos.FirstOrDefault();
            }

            return objGPinOperacionRes;
        }
    }
}
