/*
 * Checks whether a property record exists by loading rows from GpinPropiedadesDALC with the given
 * entity, then picking a match in memory by name or by id.
 */
using Gartano.GeneracionPin.Datos.General;
using Gartano.GeneracionPin.Entidades.General;
using System.Linq;

namespace Gartano.GeneracionPin.Negocio.General
{
    public class GpinPropiedadesNeg
    {
        GpinPropiedadesDALC _objGpinPropiedadesDALC;
        public GpinPropiedadesNeg()
        {
            _objGpinPropiedadesDALC = new GpinPropiedadesDALC();
        }
        public GPinPropiedades ValidarExistePropiedad(GPinPropiedades objGPinPropiedades)
        {
            //Variable para almacenar los datos
            GPinPropiedades objGPinPropiedadesRes = null;

            //Llamar al DALC
            var vdatos = _objGpinPropiedadesDALC.ObtenerTodosPropiedades(objGPinPropiedades);
            // Null or empty data leaves the result null, meaning no property was found.
            if (vdatos != null && vdatos.Any())
            {
                // A non-blank name takes precedence and both sides are upper-cased, so "Timeout"
                // matches "TIMEOUT"; only when the name is blank is IIDPROPIEDADES compared
                // instead, and no match also gives null.
                if (!string.IsNullOrWhiteSpace(objGPinPropiedades.VCHNOMBRE))
                    objGPinPropiedadesRes = vdatos.FirstOrDefault(x => x.VCHNOMBRE.ToUpper() == objGPinPropiedades.VCHNOMBRE.ToUpper());
                else
                    objGPinPropiedadesRes = vdatos.FirstOrDefault(x => x.IIDPROPIEDADES == objGPinPropiedades.IIDPROPIEDADES);

            }

            return objGPinPropiedadesRes;
        }        
    }
}
