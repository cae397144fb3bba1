/*
 * Fetches a send-medium record by passing the given entity to GpinMedioEnvioDALC and keeping only
 * the first row returned.
 */
using Gartano.GeneracionPin.Datos.General;
using Gartano.GeneracionPin.Entidades.General;
using System.Linq;

namespace Gartano.GeneracionPin.Negocio.General
{
    public class GpinMedioEnvioNeg
    {
        GpinMedioEnvioDALC _objGpinMedioEnvioDALC;
        public GpinMedioEnvioNeg()
        {
            _objGpinMedioEnvioDALC = new GpinMedioEnvioDALC();
        }

        /// <summary>
        /// Returns null when the DALC gives null or an empty set; with several rows, only the first
        /// is kept and the rest are dropped.
        /// </summary>
        public GpinMedioEnvio ObtenerMedioEnvioxId(GpinMedioEnvio objGpinMedioEnvio)
        {
            GpinMedioEnvio objGpinMedioEnvioRes = null;

            var vdatos = _objGpinMedioEnvioDALC.ObtenerTodosMedioEnvio(objGpinMedioEnvio);
            if (vdatos != null && vdatos.Any())
            {
                objGpinMedioEnvioRes = vdatos.FirstOrDefault();
            }

            return objGpinMedioEnvioRes;
        }
    }
}
