/*
 * Empty message sent when the operator filter or the preferences change, to refresh the map.
 */
namespace Antenas.Forms.Models
{
    public record RefrescarMapaMessage
    {
    }
}
