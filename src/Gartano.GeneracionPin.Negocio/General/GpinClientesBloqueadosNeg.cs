/*
 * Forwards client blocking, unblocking and block-status queries, plus a lookup of the client's
 * last pin time, to one data-access object created in the constructor, and returns each result
 * unchanged.
 */
using Gartano.GeneracionPin.Datos.General;
using Gartano.GeneracionPin.Entidades.General;
using System;

namespace Gartano.GeneracionPin.Negocio.General
{
    public class GpinClientesBloqueadosNeg
    {

        GpinClientesBloqueadosDALC _objClientesBloqueadosDALC;
        public GpinClientesBloqueadosNeg()
        {
            _objClientesBloqueadosDALC = new GpinClientesBloqueadosDALC();
        }

        public string BloquearCliente(GpinClientesBloqueados objGpinClientesBloqueados)
        {
            return _objClientesBloqueadosDALC.BloquearCliente(objGpinClientesBloqueados);
        }

        /// <summary>
        /// GpinClienteNeg.ObtenerCantidadPinxCliente compares this int with
        /// EnumeradoresBloqueo.Inactivo. On a match, an expired generation window keeps its start.
        /// Otherwise the window restarts at the current time.
        /// </summary>
        public int ConsultaClienteBloqueado(GpinClientesBloqueados objGpinClientesBloqueados)
        {
            return _objClientesBloqueadosDALC.ConsultaClienteBloqueado(objGpinClientesBloqueados);
        }

        public string DesbloquearCliente(GpinClientesBloqueados objGpinClientesBloqueados)
        {
            return _objClientesBloqueadosDALC.DesbloquearCliente(objGpinClientesBloqueados);
        }

        public DateTime ConsultaUltimoPinCliente(long? lngSistema, long? lngOperacion, string strClienteId)
        {
            return _objClientesBloqueadosDALC.ConsultaUltimoPinCliente(lngSistema, lngOperacion, strClienteId);
        }

    }
}
