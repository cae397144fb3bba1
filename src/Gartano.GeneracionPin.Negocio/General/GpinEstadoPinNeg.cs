/*
 * Looks up a PIN state record by its name through GpinEstadoPinDALC and returns the first row the
 * data layer yields, or null when it yields nothing.
 */
using Gartano.GeneracionPin.Datos.General;
using Gartano.GeneracionPin.Entidades.General;
using System.Linq;

namespace Gartano.GeneracionPin.Negocio.General
{
    public class GpinEstadoPinNeg
    {
        GpinEstadoPinDALC _objGpinEstadoPinDALC;
        public GpinEstadoPinNeg()
        {
            _objGpinEstadoPinDALC = new GpinEstadoPinDALC();
        }
        /// <summary>
        /// The entity passed to the DALC carries only the name; if several rows come back, the
        /// first one wins.
        /// </summary>
        public GpinEstadoPin ObtenerEstadosPinxNombre(string strNombreEstado)
        {
            //Creación de entidad
            GpinEstadoPin objEntidadEstadoPin = new GpinEstadoPin() { VchNombreEstadoPin = strNombreEstado };
            //Llamar al DALC
            var vdatos = _objGpinEstadoPinDALC.ObtenerTodosEstadosPin(objEntidadEstadoPin);
            //Variable para almacenar los datos
            GpinEstadoPin objEstadoPin = null;
            if (vdatos != null && vdatos.Any())
            {
                objEstadoPin = vdatos.FirstOrDefault();
            }

            return objEstadoPin;
        }
        
    }
}
