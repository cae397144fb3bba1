/*
 * Answers questions about the configuration stored for a system/operation pair, and for its
 * properties, by reading rows through a single data-access object. Every method runs its own query
 * through that object, and this class keeps no copy of the rows between calls. When the query
 * yields nothing, each method falls back to a default: false, 0, 1, an empty string, null, or the
 * input returned unchanged. Some methods read the first row returned. Others first narrow the rows
 * to the active one matching the requested ISistemaId and IOperacionId. The internal methods
 * either write configuration values onto the object they were given or pass property lists on to
 * other classes in the assembly.
 */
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
        /// <summary>
        /// Created once in the constructor and used by every method, so each call below issues a
        /// fresh read of the configuration.
        /// </summary>
        GpinSistemaOperacionDALC _objGpinSistemaOperacionDALC;
        object objListGpinSistemaOperacion;
        
        public GpinSistemaOperacionNeg()
        {
            this._objGpinSistemaOperacionDALC = new GpinSistemaOperacionDALC();
        }

        /// <summary>
        /// Returns the first returned row's EsPinNumerico converted to bool. It does not filter by
        /// state or ids, and it returns false when the list is null or empty.
        /// </summary>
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
        /// <summary>
        /// True as soon as the query returns at least one row for the request; the rows' state is
        /// not checked here.
        /// </summary>
        public bool ValidarExisteSistemaxOperacion(GpinSistemaOperacion objGpinSistemaOperacion)
        {
            bool blnExisteSistemaxOperacion = false;

            List<GpinSistemaOperacion> objListaGpinSistemaOperacion = _objGpinSistemaOperacionDALC.ObtenerConfiguracionSistemaxOperacion(objGpinSistemaOperacion);
            if (objListaGpinSistemaOperacion != null && objListaGpinSistemaOperacion.Any())
            {
                blnExisteSistemaxOperacion = true;
            }

            return blnExisteSistemaxOperacion;
        }

        /// <summary>
        /// Only when every nested condition holds is the result true: both values are present, the
        /// attempt count is above zero, and it exceeds the minute count. For example, 5 attempts
        /// and 3 minutes give true, while 3 attempts and 10 minutes, or 0 attempts, give false.
        /// </summary>
        public bool EsPorNumeroIntentosSistemaOperacion(GpinSistemaOperacion objGpinSistemaOperacion)
        {
            bool blnEsPornumeroIntentos = false;
            
                List<GpinSistemaOperacion> objListaGpinSistemaOperacion = _objGpinSistemaOperacionDALC.ObtenerConfiguracionSistemaxOperacion(objGpinSistemaOperacion);
                if (objListaGpinSistemaOperacion != null && objListaGpinSistemaOperacion.Any())
                {
                    // Like the other first-row readers, this takes whatever row the query returns
                    // first, without the active-state filter used further down.
                    GpinSistemaOperacion objSistemaOperacion = objListaGpinSistemaOperacion.FirstOrDefault();
                    if (objSistemaOperacion.INumeroIntentosExpiracion.HasValue)
                    {
                        if (objSistemaOperacion.ITiempoMinutosExpiracion.HasValue)
                        {
                            if (objSistemaOperacion.INumeroIntentosExpiracion.Value > 0)
                            {
                                if (objSistemaOperacion.INumeroIntentosExpiracion.Value > objSistemaOperacion.ITiempoMinutosExpiracion.Value)
                                {
                                    blnEsPornumeroIntentos = true;
                                }
                            }
                        }

                    }
                    
                }
            

            return blnEsPornumeroIntentos;
        }

        /// <summary>
        /// Reads the first row's attempt limit. It yields 0 both when there are no rows and when
        /// the column is null, so callers cannot tell those cases apart.
        /// </summary>
        public long ObtenerNumeroIntentosSistemaOperacion(GpinSistemaOperacion objGpinSistemaOperacion)
        {
            long longNumeroIntentos = 0;

            List<GpinSistemaOperacion> objListaGpinSistemaOperacion = _objGpinSistemaOperacionDALC.ObtenerConfiguracionSistemaxOperacion(objGpinSistemaOperacion);
            if (objListaGpinSistemaOperacion != null && objListaGpinSistemaOperacion.Any())
            {
                GpinSistemaOperacion objSistemaOperacion = objListaGpinSistemaOperacion.FirstOrDefault();
                longNumeroIntentos = objSistemaOperacion.INumeroIntentosExpiracion.HasValue ? objSistemaOperacion.INumeroIntentosExpiracion.Value : 0;
            }

            return longNumeroIntentos;
        }
        /// <summary>
        /// Same pattern as the attempt limit, but for the expiry time in minutes, with 0 for no
        /// rows or a null value.
        /// </summary>
        public long ObtenerTiempoExpiracionSistemaOperacion(GpinSistemaOperacion objGpinSistemaOperacion)
        {
            long longTiempoMinutos = 0;

            List<GpinSistemaOperacion> objListaGpinSistemaOperacion = _objGpinSistemaOperacionDALC.ObtenerConfiguracionSistemaxOperacion(objGpinSistemaOperacion);
            if (objListaGpinSistemaOperacion != null && objListaGpinSistemaOperacion.Any())
            {
                GpinSistemaOperacion objSistemaOperacion = objListaGpinSistemaOperacion.FirstOrDefault();
                longTiempoMinutos = objSistemaOperacion.ITiempoMinutosExpiracion.HasValue ? objSistemaOperacion.ITiempoMinutosExpiracion.Value : 0;
            }

            return longTiempoMinutos;
        }

        /// <summary>
        /// Reads the PIN length from the first row and returns 0 when there are no rows or the
        /// value is null.
        /// </summary>
        public long ObtenerILongitudPin(GpinSistemaOperacion objGpinSistemaOperacion)
        {
            long longLongitudPin = 0;

            List<GpinSistemaOperacion> objListaGpinSistemaOperacion = _objGpinSistemaOperacionDALC.ObtenerConfiguracionSistemaxOperacion(objGpinSistemaOperacion);
            if (objListaGpinSistemaOperacion != null && objListaGpinSistemaOperacion.Any())
            {
                GpinSistemaOperacion objSistemaOperacion = objListaGpinSistemaOperacion.FirstOrDefault();
                longLongitudPin = objSistemaOperacion.ILongitudPin.HasValue ? objSistemaOperacion.ILongitudPin.Value : 0;
            }

            return longLongitudPin;
        }

        /// <summary>
        /// Works on property rows from a separate query than the system/operation rows. It is true
        /// when at least one property configuration comes back.
        /// </summary>
        public bool ValidarExisteSistemaOperacionxPropiedad(Propiedad objPropiedad)
        {
            bool blnExistePropiedad = false;

            List<Propiedad> objListaPropiedades = _objGpinSistemaOperacionDALC.ObtenerConfiguracionSistemaxOperacionPropiedad(objPropiedad);
            if (objListaPropiedades != null && objListaPropiedades.Any())
            {
                blnExistePropiedad = true;
            }

            return blnExistePropiedad;
        }

        /// <summary>
        /// Returns the first property row from the same query, or null when the list is null or
        /// empty.
        /// </summary>
        public Propiedad OptenerSistemaOperacionxPropiedad(Propiedad objPropiedad)
        {
            Propiedad objPropiedadConfig = null;

            List<Propiedad> objListaPropiedades = _objGpinSistemaOperacionDALC.ObtenerConfiguracionSistemaxOperacionPropiedad(objPropiedad);
            if (objListaPropiedades != null && objListaPropiedades.Any())
            {
                objPropiedadConfig = objListaPropiedades.FirstOrDefault();
            }

            return objPropiedadConfig;
        }
        /// <summary>
        /// Starts at 0 rather than null, so a caller gets 0 when nothing is configured. Inside the
        /// branch, only a row that matches both ids and has IEstadoSistemaOperacion equal to 1
        /// supplies the id.
        /// </summary>
        public long? ObtenerISistemaOperacionId(GpinSistemaOperacion objGpinSistemaOperacion)
        {
            long? longSistemaOperacionId = 0;

            List<GpinSistemaOperacion> objListaGpinSistemaOperacion = _objGpinSistemaOperacionDALC.ObtenerConfiguracionSistemaxOperacion(objGpinSistemaOperacion);
            if (objListaGpinSistemaOperacion != null && objListaGpinSistemaOperacion.Any())
            {
                // The first active match is dereferenced directly, so the list must contain a row
                // matching the request's ids with state 1, not merely any row.
                longSistemaOperacionId = objListaGpinSistemaOperacion.Where(x => x.ISistemaId == objGpinSistemaOperacion.ISistemaId && x.IOperacionId == objGpinSistemaOperacion.IOperacionId && x.IEstadoSistemaOperacion == 1).FirstOrDefault().ISistemaOperacionId;
            }

            return longSistemaOperacionId;
        }

        /// <summary>
        /// Passes the data layer's property list through unchanged, so a null result reaches the
        /// caller as null.
        /// </summary>
        internal List<Propiedad> ObtenerPropiedadesObligatorias(Propiedad objPropiedad)
        {
            return _objGpinSistemaOperacionDALC.ObtenerConfiguracionSistemaxOperacionPropiedad(objPropiedad);

        }

        /// <summary>
        /// Copies the maximum quantity and generation range settings from the active matching row
        /// onto objClientePin and returns that same instance. When no rows come back, the object is
        /// returned untouched.
        /// </summary>
        internal GpinClientePin ObtenerCantidadMaxima(GpinSistemaOperacion objGpinSistemaOperacion, GpinClientePin objClientePin)
        {
            List<GpinSistemaOperacion> objListaGpinSistemaOperacion = _objGpinSistemaOperacionDALC.ObtenerConfiguracionSistemaxOperacion(objGpinSistemaOperacion);
            if (objListaGpinSistemaOperacion != null && objListaGpinSistemaOperacion.Any())
            {
                // Each of these three assignments repeats the same filter and takes its first
                // result. All three therefore read from the same row as long as the list order
                // does not change between them.
                objClientePin.ICantidadMaxima = objListaGpinSistemaOperacion.Where(x => x.ISistemaId == objGpinSistemaOperacion.ISistemaId && x.IOperacionId == objGpinSistemaOperacion.IOperacionId &&  x.IEstadoSistemaOperacion == 1).FirstOrDefault().ICantidadMaxima;
                objClientePin.IRangoGeneracion = objListaGpinSistemaOperacion.Where(x => x.ISistemaId == objGpinSistemaOperacion.ISistemaId && x.IOperacionId == objGpinSistemaOperacion.IOperacionId && x.IEstadoSistemaOperacion == 1).FirstOrDefault().IRangoGeneracion;
                objClientePin.IRangoGeneracionValor = objListaGpinSistemaOperacion.Where(x => x.ISistemaId == objGpinSistemaOperacion.ISistemaId && x.IOperacionId == objGpinSistemaOperacion.IOperacionId && x.IEstadoSistemaOperacion == 1).FirstOrDefault().IRangoGeneracionValor;
            }

            return objClientePin;
        }

        /// <summary>
        /// Writes the block range and generation range settings into the request object itself and
        /// returns it. The filter reads ISistemaId and IOperacionId from that object, and those
        /// fields are not among the ones assigned here.
        /// </summary>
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
        /// <summary>
        /// Defaults to 1 when the query yields no rows. When an active row matches but its
        /// IIdTipoGeneracion is null, Convert.ToInt32 receives a boxed null and returns 0, so 1 and
        /// 0 mean different things.
        /// </summary>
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

        /// <summary>
        /// Returns the active matching row's communication type, or an empty string when no rows
        /// come back. A null column value is returned as null, not as an empty string.
        /// </summary>
        public string ObtenerCommunicationtype(GpinSistemaOperacion objGpinSistemaOperacion)
        {
            List<GpinSistemaOperacion> objListaGpinSistemaOperacion = _objGpinSistemaOperacionDALC.ObtenerConfiguracionSistemaxOperacion(objGpinSistemaOperacion);
            string strCommunicationType = "";

            if (objListaGpinSistemaOperacion != null && objListaGpinSistemaOperacion.Any())
            {
                strCommunicationType = objListaGpinSistemaOperacion.Where(x => x.ISistemaId == objGpinSistemaOperacion.ISistemaId && x.IOperacionId == objGpinSistemaOperacion.IOperacionId && x.IEstadoSistemaOperacion == 1).FirstOrDefault().VCHCommunicationType;
            }

            return strCommunicationType;
        }

        /// <summary>
        /// True only when an active matching row exists and its INotificacion equals 1. A missing
        /// list or no active match gives false, because the helper returns null in both cases.
        /// </summary>
        public bool ValidarEnvioNotificacion(GpinSistemaOperacion objGpinSistemaOperacion)
        {
            GpinSistemaOperacion objSistemaOperacionActivo = ObtenerSistemaOperacionActivo(objGpinSistemaOperacion);
            return objSistemaOperacionActivo != null && objSistemaOperacionActivo.INotificacion == 1;
        }

        /// <summary>
        /// Same check as the notification flag, applied to IRstaConsecutivo.
        /// </summary>
        public bool ValidarEnvioConsecutivo(GpinSistemaOperacion objGpinSistemaOperacion)
        {
            GpinSistemaOperacion objSistemaOperacionActivo = ObtenerSistemaOperacionActivo(objGpinSistemaOperacion);
            return objSistemaOperacionActivo != null && objSistemaOperacionActivo.IRstaConsecutivo == 1;
        }

        /// <summary>
        /// Unlike the other filtered lookups, this returns null instead of dereferencing when no
        /// row passes the filter. That lets the two flag checks above handle an empty or
        /// all-inactive result without extra tests.
        /// </summary>
        private GpinSistemaOperacion ObtenerSistemaOperacionActivo(GpinSistemaOperacion objGpinSistemaOperacion)
        {
            List<GpinSistemaOperacion> objListaGpinSistemaOperacion = _objGpinSistemaOperacionDALC.ObtenerConfiguracionSistemaxOperacion(objGpinSistemaOperacion);

            if (objListaGpinSistemaOperacion == null)
                return null;

            return objListaGpinSistemaOperacion.Where(x => x.ISistemaId == objGpinSistemaOperacion.ISistemaId && x.IOperacionId == objGpinSistemaOperacion.IOperacionId && x.IEstadoSistemaOperacion == 1).FirstOrDefault();
        }

        /// <summary>
        /// Returns the SMS template text of the active matching row, or an empty string when the
        /// query returns nothing.
        /// </summary>
        public string ObtenerPlantillaSms(GpinSistemaOperacion objGpinSistemaOperacion)
        {
            List<GpinSistemaOperacion> objListaGpinSistemaOperacion = _objGpinSistemaOperacionDALC.ObtenerConfiguracionSistemaxOperacion(objGpinSistemaOperacion);
            string strPlantillaSms = "";

            if (objListaGpinSistemaOperacion != null && objListaGpinSistemaOperacion.Any())
            {
                strPlantillaSms = objListaGpinSistemaOperacion.Where(x => x.ISistemaId == objGpinSistemaOperacion.ISistemaId && x.IOperacionId == objGpinSistemaOperacion.IOperacionId && x.IEstadoSistemaOperacion == 1).FirstOrDefault().VPlantillaSms;
            }

            return strPlantillaSms;
        }
        /// <summary>
        /// Same lookup as the SMS template, returning the VPlantillaSmtp column instead.
        /// </summary>
        public string ObtenerPlantillaSmtp(GpinSistemaOperacion objGpinSistemaOperacion)
        {
            List<GpinSistemaOperacion> objListaGpinSistemaOperacion = _objGpinSistemaOperacionDALC.ObtenerConfiguracionSistemaxOperacion(objGpinSistemaOperacion);
            string strPlantillaSmtp = "";

            if (objListaGpinSistemaOperacion != null && objListaGpinSistemaOperacion.Any())
            {
                strPlantillaSmtp = objListaGpinSistemaOperacion.Where(x => x.ISistemaId == objGpinSistemaOperacion.ISistemaId && x.IOperacionId == objGpinSistemaOperacion.IOperacionId && x.IEstadoSistemaOperacion == 1).FirstOrDefault().VPlantillaSmtp;
            }

            return strPlantillaSmtp;
        }

        /// <summary>
        /// Returns the subject text stored on the active matching row, with an empty string as the
        /// no-rows default.
        /// </summary>
        public string ObtenerSubject(GpinSistemaOperacion objGpinSistemaOperacion)
        {
            List<GpinSistemaOperacion> objListaGpinSistemaOperacion = _objGpinSistemaOperacionDALC.ObtenerConfiguracionSistemaxOperacion(objGpinSistemaOperacion);
            string strSubject = "";

            if (objListaGpinSistemaOperacion != null && objListaGpinSistemaOperacion.Any())
            {
                strSubject = objListaGpinSistemaOperacion.Where(x => x.ISistemaId == objGpinSistemaOperacion.ISistemaId && x.IOperacionId == objGpinSistemaOperacion.IOperacionId && x.IEstadoSistemaOperacion == 1).FirstOrDefault().VSubject;
            }

            return strSubject;
        }

        /// <summary>
        /// Keeps only property rows whose Notificacion is nonzero. For example, rows with values 0,
        /// 1 and 2 reduce to the last two. Where is applied directly to the data layer's result,
        /// with no null check beforehand.
        /// </summary>
        internal List<Propiedad> ObtenerPropiedadesPlantillas(Propiedad objPropiedad)
        {

            return _objGpinSistemaOperacionDALC.ObtenerConfiguracionSistemaxOperacionPropiedad(objPropiedad).Where(x => x.Notificacion != 0).ToList();
        }
    }
}
