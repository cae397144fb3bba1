/*
 * Turns internal application codes into ExcepcionResult messages read through
 * GpinResponseResultDALC. Every lookup goes through ObtenerExcepcionResultxCodigoInterno, which
 * returns the first row for a code or null. The two AgregarMensajeValidacion methods append found
 * results to a list that lives as long as the instance, so messages from successive validations
 * pile up in ListExcepcionResult; AgregarMensajeDinamico instead returns the text and leaves the
 * list alone. Unknown codes are skipped without error.
 */
using Gartano.GeneracionPin.Datos.General;
using Gartano.GeneracionPin.Entidades.General;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Gartano.GeneracionPin.Negocio.General
{
    public class GpinResponseResultNeg
    {
        GpinResponseResultDALC _objGpinResponseResultDALC;
        List<ExcepcionResult> _objExcepcionResult;

        /// <summary>
        /// Placeholder token in stored descriptions that the dynamic methods swap for
        /// caller-supplied text.
        /// </summary>
        const string strConstReplace = "@@@";

        public GpinResponseResultNeg()
        {
            _objGpinResponseResultDALC = new GpinResponseResultDALC();
            _objExcepcionResult = new List<ExcepcionResult>();
        }

        public List<ExcepcionResult> ListExcepcionResult
        {
            get { return _objExcepcionResult; }
        }

        public void AgregarMensajeValidacion(string strCodigoInternoApp)
        {
            ExcepcionResult objResult = ObtenerExcepcionResultxCodigoInterno(strCodigoInternoApp);
            if (objResult != null)
            {
                _objExcepcionResult.Add(objResult);
            }
        }

        public void AgregarMensajeValidacionDinamico(string strCodigoInternoApp, string strDatoDinamico)
        {
            ExcepcionResult objResult = ObtenerExcepcionResultxCodigoInterno(strCodigoInternoApp);

            if (objResult != null)
            {
                // Every "@@@" in the description is replaced, e.g. "Campo @@@ requerido" with
                // "PIN" becomes "Campo PIN requerido"; the change is made on the fetched object
                // itself before it is added.
                objResult.Descripcion = objResult.Descripcion.Replace(strConstReplace, strDatoDinamico);
                _objExcepcionResult.Add(objResult);
            }
        }

        private ExcepcionResult ObtenerExcepcionResultxCodigoInterno(string strCodigoInternoApp)
        {
            ExcepcionResult objExceptionResult = null;

            try
            {
                ExcepcionResult objConsultExceptionResult = new ExcepcionResult();
                objConsultExceptionResult.CodigoInterno = strCodigoInternoApp;
                //Llamar al DALC
                var vdatos = _objGpinResponseResultDALC.ObtenerTodosExcepcionResult(objConsultExceptionResult);
                if (vdatos != null && vdatos.Any())
                {
                    objExceptionResult = vdatos.FirstOrDefault();
                }
            }
            catch 
            {
                throw;
            }

            return objExceptionResult;
        }

        public string AgregarMensajeDinamico(string strCodigoInternoApp, string strDatoDinamico)
        {
            // An empty string, not null, is returned when the code is unknown.
            string strMensajeRetorno = string.Empty;
            ExcepcionResult objResult = ObtenerExcepcionResultxCodigoInterno(strCodigoInternoApp);
            if (objResult != null)
            {
                strMensajeRetorno = objResult.Descripcion.Replace(strConstReplace, strDatoDinamico);
            }

            return strMensajeRetorno;
        }
    }
}
