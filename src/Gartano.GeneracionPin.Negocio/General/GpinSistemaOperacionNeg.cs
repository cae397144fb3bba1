using Gartano.GeneracionPin.Negocio.General;
using System;
using System.Collections.Generic;
using System.Linq;
using Gartano.GeneracionPin.Entidades.General;
using Gartano.GeneracionPin.Datos.General;

namespace Gartano.GeneracionPin.Negocio.General
{
    public class GpinSistemaOperacionNeg
    {
        GpinSistemaOperacionDALC _objGpinSistemaOperacionDALC;
        object objListGpinSistemaOperacion;
        
        public GpinSistemaOperacionNeg()
        {
            this._objGpinSistemaOperacionDALC = new GpinSistemaOperacionDALC();
        }

        public bool ValidarEsPinNumerico(GpinSistemaOperacion objGpinSistemaOperacion)
        {
            bool blnEsPinNumerico = false;

            List<GpinSistemaOperacion> objListaGpinSistemaOperacion = _objGpinSistemaOperacionDALC.ObtenerConfiguracionSistemaxOperacion(objGpinSistemaOperacion);
            if (objListaGpinSistemaOperacion != null && objListaGpinSistemaOperacion.Any())
            {
                blnEsPinNumerico = Convert.ToBoolean(objListaGpinSistemaOperacion.FirstOrDefault().EsPinNumerico.Value);
            }

            return blnEsPinNumerico;
        }
        public bool ValidarExisteSistemaxOperacion(GpinSistemaOperacion objGpinSistemaOperacion)
        {
            bool blnEsPinNumerico = false;

            List<GpinSistemaOperacion> objListaGpinSistemaOperacion = _objGpinSistemaOperacionDALC.ObtenerConfiguracionSistemaxOperacion(objGpinSistemaOperacion);
            if (objListaGpinSistemaOperacion != null && objListaGpinSistemaOperacion.Any())
            {
                blnEsPinNumerico = true;
            }

            return blnEsPinNumerico;
        }

        public bool EsPorNumeroIntentosSistemaOperacion(GpinSistemaOperacion objGpinSistemaOperacion)
        {
            bool blnEsPornumeroIntentos = false;
            
                List<GpinSistemaOperacion> objListaGpinSistemaOperacion = _objGpinSistemaOperacionDALC.ObtenerConfiguracionSistemaxOperacion(objGpinSistemaOperacion);
                if (objListaGpinSistemaOperacion != null && objListaGpinSistemaOperacion.Any())
                {
                    GpinSistemaOperacion objListaGpinSistemaOperacionO = objListaGpinSistemaOperacion.FirstOrDefault();
                    if (objListaGpinSistemaOperacionO.INumeroIntentosExpiracion.HasValue)
                    {
                        if (objListaGpinSistemaOperacionO.ITiempoMinutosExpiracion.HasValue)
                        {
                            if (objListaGpinSistemaOperacionO.INumeroIntentosExpiracion.Value > 0)
                            {
                                if (objListaGpinSistemaOperacionO.INumeroIntentosExpiracion.Value > objListaGpinSistemaOperacionO.ITiempoMinutosExpiracion.Value)
                                {
                                    blnEsPornumeroIntentos = true;
                                }
                            }
                        }

                    }
                    
                }
            

            return blnEsPornumeroIntentos;
        }

        public long ObtenerNumeroIntentosSistemaOperacion(GpinSistemaOperacion objGpinSistemaOperacion)
        {
            long longNumeroIntentos = 0;

            List<GpinSistemaOperacion> objListaGpinSistemaOperacion = _objGpinSistemaOperacionDALC.ObtenerConfiguracionSistemaxOperacion(objGpinSistemaOperacion);
            if (objListaGpinSistemaOperacion != null && objListaGpinSistemaOperacion.Any())
            {
                GpinSistemaOperacion objListaGpinSistemaOperacionO = objListaGpinSistemaOperacion.FirstOrDefault();
                longNumeroIntentos = objListaGpinSistemaOperacionO.INumeroIntentosExpiracion.HasValue ? objListaGpinSistemaOperacionO.INumeroIntentosExpiracion.Value : 0;
            }

            return longNumeroIntentos;
        }
        public long ObtenerTiempoExpiracionSistemaOperacion(GpinSistemaOperacion objGpinSistemaOperacion)
        {
            long longTiempoMinutos = 0;

            List<GpinSistemaOperacion> objListaGpinSistemaOperacion = _objGpinSistemaOperacionDALC.ObtenerConfiguracionSistemaxOperacion(objGpinSistemaOperacion);
            if (objListaGpinSistemaOperacion != null && objListaGpinSistemaOperacion.Any())
            {
                GpinSistemaOperacion objListaGpinSistemaOperacionO = objListaGpinSistemaOperacion.FirstOrDefault();
                longTiempoMinutos = objListaGpinSistemaOperacionO.ITiempoMinutosExpiracion.HasValue ? objListaGpinSistemaOperacionO.ITiempoMinutosExpiracion.Value : 0;
            }

            return longTiempoMinutos;
        }

        public long ObtenerILongitudPin(GpinSistemaOperacion objGpinSistemaOperacion)
        {
            long longTiempoMinutos = 0;

            List<GpinSistemaOperacion> objListaGpinSistemaOperacion = _objGpinSistemaOperacionDALC.ObtenerConfiguracionSistemaxOperacion(objGpinSistemaOperacion);
            if (objListaGpinSistemaOperacion != null && objListaGpinSistemaOperacion.Any())
            {
                GpinSistemaOperacion objListaGpinSistemaOperacionO = objListaGpinSistemaOperacion.FirstOrDefault();
                longTiempoMinutos = objListaGpinSistemaOperacionO.ILongitudPin.HasValue ? objListaGpinSistemaOperacionO.ILongitudPin.Value : 0;
            }

            return longTiempoMinutos;
        }

        public bool ValidarExisteSistemaOperacionxPropiedad(Propiedad objPropiedad)
        {
            bool blnEsPinNumerico = false;

            List<Propiedad> objListaGpinSistemaOperacion = _objGpinSistemaOperacionDALC.ObtenerConfiguracionSistemaxOperacionPropiedad(objPropiedad);
            if (objListaGpinSistemaOperacion != null && objListaGpinSistemaOperacion.Any())
            {
                blnEsPinNumerico = true;
            }

            return blnEsPinNumerico;
        }

        public Propiedad OptenerSistemaOperacionxPropiedad(Propiedad objPropiedad)
        {
            Propiedad objPropiedadConfig = null;

            List<Propiedad> objListaGpinSistemaOperacion = _objGpinSistemaOperacionDALC.ObtenerConfiguracionSistemaxOperacionPropiedad(objPropiedad);
            if (objListaGpinSistemaOperacion != null && objListaGpinSistemaOperacion.Any())
            {
                objPropiedadConfig = objListaGpinSistemaOperacion.FirstOrDefault();
            }

            return objPropiedadConfig;
        }
        public long? ObtenerISistemaOperacionId(GpinSistemaOperacion objGpinSistemaOperacion)
        {
            long? longSistemaOperacionId = 0;

            List<GpinSistemaOperacion> objListaGpinSistemaOperacion = _objGpinSistemaOperacionDALC.ObtenerConfiguracionSistemaxOperacion(objGpinSistemaOperacion);
            if (objListaGpinSistemaOperacion != null && objListaGpinSistemaOperacion.Any())
            {
                longSistemaOperacionId = objListaGpinSistemaOperacion.Where(x => x.ISistemaId == objGpinSistemaOperacion.ISistemaId && x.IOperacionId == objGpinSistemaOperacion.IOperacionId && x.IEstadoSistemaOperacion == 1).FirstOrDefault().ISistemaOperacionId;
            }

            return longSistemaOperacionId;
        }

        internal List<Propiedad> ObtenerPropiedadesObligatorias(Propiedad objPropiedad)
        {
            return _objGpinSistemaOperacionDALC.ObtenerConfiguracionSistemaxOperacionPropiedad(objPropiedad); ;

        }

        internal GpinClientePin ObtenerCantidadMaxima(GpinSistemaOperacion objGpinSistemaOperacion, GpinClientePin objClientePin)
        {
            List<GpinSistemaOperacion> objListaGpinSistemaOperacion = _objGpinSistemaOperacionDALC.ObtenerConfiguracionSistemaxOperacion(objGpinSistemaOperacion);
            if (objListaGpinSistemaOperacion != null && objListaGpinSistemaOperacion.Any())
            {
                objClientePin.ICantidadMaxima = objListaGpinSistemaOperacion.Where(x => x.ISistemaId == objGpinSistemaOperacion.ISistemaId && x.IOperacionId == objGpinSistemaOperacion.IOperacionId &&  x.IEstadoSistemaOperacion == 1).FirstOrDefault().ICantidadMaxima;
                objClientePin.IRangoGeneracion = objListaGpinSistemaOperacion.Where(x => x.ISistemaId == objGpinSistemaOperacion.ISistemaId && x.IOperacionId == objGpinSistemaOperacion.IOperacionId && x.IEstadoSistemaOperacion == 1).FirstOrDefault().IRangoGeneracion;
                objClientePin.IRangoGeneracionValor = objListaGpinSistemaOperacion.Where(x => x.ISistemaId == objGpinSistemaOperacion.ISistemaId && x.IOperacionId == objGpinSistemaOperacion.IOperacionId && x.IEstadoSistemaOperacion == 1).FirstOrDefault().IRangoGeneracionValor;
            }

            return objClientePin;
        }

        internal GpinSistemaOperacion ObtenerRangoBloqueo(GpinSistemaOperacion objGpinSistemaOperacion)
        {
            List<GpinSistemaOperacion> objListaGpinSistemaOperacion = _objGpinSistemaOperacionDALC.ObtenerConfiguracionSistemaxOperacion(objGpinSistemaOperacion);
            if (objListaGpinSistemaOperacion != null && objListaGpinSistemaOperacion.Any())
            {
                objGpinSistemaOperacion.IRangoBloqueo = objListaGpinSistemaOperacion.Where(x => x.ISistemaId == objGpinSistemaOperacion.ISistemaId && x.IOperacionId == objGpinSistemaOperacion.IOperacionId && x.IEstadoSistemaOperacion == 1).FirstOrDefault().IRangoBloqueo;
                objGpinSistemaOperacion.IRangoBloqueoValor = objListaGpinSistemaOperacion.Where(x => x.ISistemaId == objGpinSistemaOperacion.ISistemaId && x.IOperacionId == objGpinSistemaOperacion.IOperacionId && x.IEstadoSistemaOperacion == 1).FirstOrDefault().IRangoBloqueoValor;
                objGpinSistemaOperacion.IRangoGeneracion = objListaGpinSistemaOperacion.Where(x => x.ISistemaId == objGpinSistemaOperacion.ISistemaId && x.IOperacionId == objGpinSistemaOperacion.IOperacionId && x.IEstadoSistemaOperacion == 1).FirstOrDefault().IRangoGeneracion;
                objGpinSistemaOperacion.IRangoGeneracionValor = objListaGpinSistemaOperacion.Where(x => x.ISistemaId == objGpinSistemaOperacion.ISistemaId && x.IOperacionId == objGpinSistemaOperacion.IOperacionId && x.IEstadoSistemaOperacion == 1).FirstOrDefault().IRangoGeneracionValor;
            }

            return objGpinSistemaOperacion;
        }
        internal int ValidarTipoGeneracionPin(GpinSistemaOperacion objGpinSistemaOperacion)
        {
            List<GpinSistemaOperacion> objListaGpinSistemaOperacion = _objGpinSistemaOperacionDALC.ObtenerConfiguracionSistemaxOperacion(objGpinSistemaOperacion);
            int? intIdTipoGeneracion = 1;

            if (objListaGpinSistemaOperacion != null && objListaGpinSistemaOperacion.Any())
            {
                intIdTipoGeneracion = objListaGpinSistemaOperacion.Where(x => x.ISistemaId == objGpinSistemaOperacion.ISistemaId && x.IOperacionId == objGpinSistemaOperacion.IOperacionId && x.IEstadoSistemaOperacion == 1).FirstOrDefault().IIdTipoGeneracion;
            }

            return Convert.ToInt32(intIdTipoGeneracion);
        }

        public string ObtenerCommunicationtype(GpinSistemaOperacion objGpinSistemaOperacion)
        {
            List<GpinSistemaOperacion> objListaGpinSistemaOperacion = _objGpinSistemaOperacionDALC.ObtenerConfiguracionSistemaxOperacion(objGpinSistemaOperacion);
            string strIdTipoGeneracion = "";

            if (objListaGpinSistemaOperacion != null && objListaGpinSistemaOperacion.Any())
            {
                strIdTipoGeneracion = objListaGpinSistemaOperacion.Where(x => x.ISistemaId == objGpinSistemaOperacion.ISistemaId && x.IOperacionId == objGpinSistemaOperacion.IOperacionId && x.IEstadoSistemaOperacion == 1).FirstOrDefault().VCHCommunicationType;
            }

            return strIdTipoGeneracion;
        }

        public bool ValidarEnvioNotificacion(GpinSistemaOperacion objGpinSistemaOperacion)
        {
            GpinSistemaOperacion objSistemaOperacionActivo = ObtenerSistemaOperacionActivo(objGpinSistemaOperacion);
            return objSistemaOperacionActivo != null && objSistemaOperacionActivo.INotificacion == 1;
        }

        public bool ValidarEnvioConsecutivo(GpinSistemaOperacion objGpinSistemaOperacion)
        {
            GpinSistemaOperacion objSistemaOperacionActivo = ObtenerSistemaOperacionActivo(objGpinSistemaOperacion);
            return objSistemaOperacionActivo != null && objSistemaOperacionActivo.IRstaConsecutivo == 1;
        }

        private GpinSistemaOperacion ObtenerSistemaOperacionActivo(GpinSistemaOperacion objGpinSistemaOperacion)
        {
            List<GpinSistemaOperacion> objListaGpinSistemaOperacion = _objGpinSistemaOperacionDALC.ObtenerConfiguracionSistemaxOperacion(objGpinSistemaOperacion);

            if (objListaGpinSistemaOperacion == null)
                return null;

            return objListaGpinSistemaOperacion.Where(x => x.ISistemaId == objGpinSistemaOperacion.ISistemaId && x.IOperacionId == objGpinSistemaOperacion.IOperacionId && x.IEstadoSistemaOperacion == 1).FirstOrDefault();
        }

        public string ObtenerPlantillaSms(GpinSistemaOperacion objGpinSistemaOperacion)
        {
            List<GpinSistemaOperacion> objListaGpinSistemaOperacion = _objGpinSistemaOperacionDALC.ObtenerConfiguracionSistemaxOperacion(objGpinSistemaOperacion);
            string strIdTipoGeneracion = "";

            if (objListaGpinSistemaOperacion != null && objListaGpinSistemaOperacion.Any())
            {
                strIdTipoGeneracion = objListaGpinSistemaOperacion.Where(x => x.ISistemaId == objGpinSistemaOperacion.ISistemaId && x.IOperacionId == objGpinSistemaOperacion.IOperacionId && x.IEstadoSistemaOperacion == 1).FirstOrDefault().VPlantillaSms;
            }

            return strIdTipoGeneracion;
        }
        public string ObtenerPlantillaSmtp(GpinSistemaOperacion objGpinSistemaOperacion)
        {
            List<GpinSistemaOperacion> objListaGpinSistemaOperacion = _objGpinSistemaOperacionDALC.ObtenerConfiguracionSistemaxOperacion(objGpinSistemaOperacion);
            string strIdTipoGeneracion = "";

            if (objListaGpinSistemaOperacion != null && objListaGpinSistemaOperacion.Any())
            {
                strIdTipoGeneracion = objListaGpinSistemaOperacion.Where(x => x.ISistemaId == objGpinSistemaOperacion.ISistemaId && x.IOperacionId == objGpinSistemaOperacion.IOperacionId && x.IEstadoSistemaOperacion == 1).FirstOrDefault().VPlantillaSmtp;
            }

            return strIdTipoGeneracion;
        }

        public string ObtenerSubject(GpinSistemaOperacion objGpinSistemaOperacion)
        {
            List<GpinSistemaOperacion> objListaGpinSistemaOperacion = _objGpinSistemaOperacionDALC.ObtenerConfiguracionSistemaxOperacion(objGpinSistemaOperacion);
            string strIdTipoGeneracion = "";

            if (objListaGpinSistemaOperacion != null && objListaGpinSistemaOperacion.Any())
            {
                strIdTipoGeneracion = objListaGpinSistemaOperacion.Where(x => x.ISistemaId == objGpinSistemaOperacion.ISistemaId && x.IOperacionId == objGpinSistemaOperacion.IOperacionId && x.IEstadoSistemaOperacion == 1).FirstOrDefault().VSubject;
            }

            return strIdTipoGeneracion;
        }

        internal List<Propiedad> ObtenerPropiedadesPlantillas(Propiedad objPropiedad)
        {

            return _objGpinSistemaOperacionDALC.ObtenerConfiguracionSistemaxOperacionPropiedad(objPropiedad).Where(x => x.Notificacion != 0).ToList();
        }
    }
}
