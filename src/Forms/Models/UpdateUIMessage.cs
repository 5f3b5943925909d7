/*
 * Empty message the main page sends just before it asks for the GPS position.
 */
namespace Antenas.Forms.Models
{
    public record UpdateUIMessage
    {
    }
}
