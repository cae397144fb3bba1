/*
 * Passes an audit query request straight to one data-access object, created with each instance,
 * and returns its list of Traceability records unchanged.
 */
using Gartano.GeneracionPin.Datos.General;
using Gartano.GeneracionPin.Entidades.Data;
using Gartano.GeneracionPin.Entidades.General;
using System.Collections.Generic;


namespace Gartano.GeneracionPin.Negocio.General
{
    public class GpinAuditoriaNeg
    {
        GpinAuditoriaDalc _objGpinAuditoriaDalc = new GpinAuditoriaDalc();

        public List<Traceability> ConsultaAuditoriaNeg(RequestAuditoriaPin objRequestAuditoriaPin)
        {
            return _objGpinAuditoriaDalc.ConsultaAuditoriaDalc(objRequestAuditoriaPin);
        }
    }
}
