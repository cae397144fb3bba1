/*
 * Plain record, with no serialization attributes, holding a client id, two nullable ids and a
 * start date.
 */
using System;
namespace Gartano.GeneracionPin.Entidades.General
{
    public class GpinClienteGeneracion
    {
        public Nullable<long> ClienteGeneracionId { get; set; }
        public Nullable<long> SistemaOperacionId { get; set; }
        public string ClienteId { get; set; }
        public DateTime FechaInicio { get; set; }
    }
}
