/*
 * Declares a record type that has no members and carries no data.
 */
namespace Antenas.Forms.Models
{
    /// <summary>
    /// With no fields, record value equality makes any two instances equal.
    /// </summary>
    public record RefrescarIconosMessage
    {
    }
}
