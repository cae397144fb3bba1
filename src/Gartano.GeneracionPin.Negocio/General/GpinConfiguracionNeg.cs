using Gartano.GeneracionPin.Datos.General;
using Gartano.GeneracionPin.Negocio.General;

namespace Gartano.GeneracionPin.Negocio.General
{
    /// <summary>
    /// Each instance creates its own data-access object, and both lookups, by name or by numeric
    /// id, are forwarded to it without validation or caching.
    /// </summary>
    public class GpinConfiguracionNeg
    {
        GpinConfiguracionDALC _ogpinConfiguracionDALC;
        public GpinConfiguracionNeg()
        {
            _ogpinConfiguracionDALC = new GpinConfiguracionDALC();
        }

        /// <summary>
        /// Método para obtener los parametros de configuración
        /// </summary>
        /// <param name="strNombreParametro">Pue parametro Id</param>
        /// <returns></returns>
        public string  ObtenerParametro(string strNombreParametro)
        {
            return _ogpinConfiguracionDALC.ObtenerParametro(strNombreParametro);
        }

        /// <summary>
        /// Metodo que optiene los datos de los parametros de configuración
        /// </summary>
        /// <param name="intIdParameter">Id del parametro a consultar</param>
        /// <returns></returns>
        public string GetParameter(int intIdParameter)
        {
            return  _ogpinConfiguracionDALC.GetParameter(intIdParameter);
        }
    }
}
