/*
 * Plain record linking an integer block id to a nullable system-operation id and a string client
 * key.
 */
namespace Gartano.GeneracionPin.Entidades.General
{
    public class GpinClientesBloqueados
    {
        public int ClienteBloqueadoId { get; set; }
        public long? SistemaOperacionId { get; set; }
        public string ClienteId { get; set; } //Puede ser también un Imei
    }
}
