using System.Text.Json.Serialization;
using Antenas.Maui.ApiClient.Models;

namespace Antenas.Forms.Services;

[JsonSerializable(typeof(IReadOnlyList<Pais>))]
[JsonSerializable(typeof(IReadOnlyList<MccMnc>))]
public partial class DataServiceSourceGenerationContext : JsonSerializerContext
{
}
