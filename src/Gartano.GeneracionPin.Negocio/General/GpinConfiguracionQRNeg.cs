using Gartano.GeneracionPin.Datos.General;
using Gartano.GeneracionPin.Entidades.General;
using System;

namespace Gartano.GeneracionPin.Negocio.General
{
    /// <summary>
    /// Clase que lega con el flujo de negocio para la configuración QR
    /// </summary>
    public class GpinConfiguracionQRNeg
    {
        /// <summary>
        /// This is a thin business layer: every method forwards straight to the data-access object
        /// created in the constructor.
        /// </summary>
        GpinConfiguracionQrDALC _objClientConfiguracionDalc;

        GpinConfiguracionQR objGpinConfiguracionQR = new GpinConfiguracionQR();

        public GpinConfiguracionQRNeg()
        {
            _objClientConfiguracionDalc = new GpinConfiguracionQrDALC();
        }

        public string IngresarReporteQR(long lngClientePinId, string strQr)
        {
            return _objClientConfiguracionDalc.GpinQRInsertar(lngClientePinId, strQr);
        }

        public GpinConfiguracionQR GPIN_ConfiguracionQR_Consultar(int intSistemaOperacionId)
        {
            // The result is also stored in the instance field, replacing the value from any
            // previous call.
            objGpinConfiguracionQR = _objClientConfiguracionDalc.GPIN_ConfiguracionQR_Consultar(intSistemaOperacionId);
            return objGpinConfiguracionQR;
        }
        /// <summary>
        /// Método para obtener la llave de seguridad para encriptar en el plataform
        /// </summary>
        /// <param name="intSistemaId"></param>
        /// <returns></returns>
        public string ObtenerLlaveSeguridadNeg(Int64? intSistemaId)
        {
            return _objClientConfiguracionDalc.ObtenerLlaveSeguridadDALC(intSistemaId);
        }
    }
}
