/*
 * Declares the WCF service contract that GeneracionPinWS implements: six operations, each taking
 * one request object and returning a result that carries EsValido and a list of validation
 * messages.
 */
using System.ServiceModel;
using Gartano.GeneracionPin.Entidades.General;

namespace Gartano.GeneracionPin.Servicio
{
    [ServiceContract]
    public interface IGeneracionPin
    {
        [OperationContract]
        GpinResponseResult GenerarPin(GpinClientePin cliente);

        [OperationContract]
        GpinResponseResult ValidarPin(GpinClienteValidarPin clienteValidarPin);

        [OperationContract]
        GpinReponseValidarQR ValidarQR(GpinClienteValidarQr clienteValidarQr);

        [OperationContract]
        GpinResponseResult ConsultarQR(GpinClienteConsultarQr DatosQR);

        [OperationContract]
        ResponseAuditoriaPin ConsultaAuditoria(RequestAuditoriaPin responseAuditoriaPin);

        [OperationContract]
        GpinResponseResult MigrarPin(GpinMigracionPin cliente);
    }
}
