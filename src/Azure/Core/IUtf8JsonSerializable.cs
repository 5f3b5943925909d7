/*
 * Lets a type write itself as JSON into a Utf8JsonWriter supplied by the caller.
 */
using System.Text.Json;

namespace Azure.Core
{
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Usage", "AZC0012:Avoid single word type names", Justification = "Extensibility.")]
    internal interface IUtf8JsonSerializable
    {
        void Write(Utf8JsonWriter writer);
    }
}
