/*
 * Passes an error log entity straight to GpinLogErrorDALC for insertion; this layer adds no
 * checks, changes or error handling of its own.
 */
using Gartano.GeneracionPin.Datos.General;
using Gartano.GeneracionPin.Entidades.General;

namespace Gartano.GeneracionPin.Negocio.General
{
    public class GpinLogErrorNeg
    {
        GpinLogErrorDALC _objGpinLogErrorDALC;
        public GpinLogErrorNeg()
        {
            _objGpinLogErrorDALC = new GpinLogErrorDALC();
        }

        public void InsertarLogErrores(GpinLogError objError)
        {
            _objGpinLogErrorDALC.InsertarLogErrores(objError);
        }
    }
}
