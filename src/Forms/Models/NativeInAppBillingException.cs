/*
 * Exception for in-app billing that carries only a message.
 */
namespace Antenas.Forms.Models;

public class NativeInAppBillingException : Exception
{
    public NativeInAppBillingException(string? message) : base(message)
    {
    }
}
