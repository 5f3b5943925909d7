// JSON source-generation context for the nearest-antennas list that AntenaService reads.
using System.Text.Json.Serialization;

namespace Antenas.Maui.ApiClient.Models
{
    [JsonSerializable(typeof(List<AntenaDistancia>))]
    public partial class AntenasDistanciaSourceGenerationContext : JsonSerializerContext
    {
    }
}
