/*
 * Plain pair of a validity flag and a message text.
 */
namespace Gartano.GeneracionPin.Entidades.General
{
    public class GpinNotificationResult
    {
        public bool isValid { get; set; }
        public string message { get; set; }
    }
}
