/*
 * Three plain strings named Inner, WhereUpdate and WhereSelect, with no serialization attributes.
 */
namespace Gartano.GeneracionPin.Entidades.General
{
    public class GpinSentenciaPropiedades
    {
        public string Inner { get; set; }
        public string WhereUpdate { get; set; }
        public string WhereSelect { get; set; }
    }
}
