/*
 * Empty message sent when main-page initialisation ends, to show the filter.
 */
namespace Antenas.Forms.Models
{
    public record MostrarFiltroMessage
    {
    }
}
