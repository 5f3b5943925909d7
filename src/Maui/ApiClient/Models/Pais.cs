#nullable disable

using System.Text.Json;
using System.Text.Json.Serialization;

namespace Antenas.Maui.ApiClient.Models
{
        /// <summary> Modelo para obtener la información de un paÍs existente.     /// </summary>
    public class Pais
    {

        /// <summary> Codigo ISO del país de 3 dígitos. </summary>
        [JsonPropertyName("countryCode")]
        public string CountryCode { get; set; }
        /// <summary> Nombe del país. </summary>
        [JsonPropertyName("countryName")]
        public string CountryName { get; set; }
        /// <summary> Latitud del país. </summary>
        [JsonPropertyName("latitude")]
        public float? Latitude { get; set; }
        /// <summary> Longitud del país. </summary>
        [JsonPropertyName("longitude")]
        public float? Longitude { get; set; }

        /// <summary> Initializes a new instance of <see cref="Pais"/>. </summary>
        public Pais()
        {
        }

        /// <summary> Initializes a new instance of <see cref="Pais"/>. </summary>
        /// <param name="countryCode"> Codigo ISO del país de 3 dígitos. </param>
        /// <param name="countryName"> Nombe del país. </param>
        /// <param name="latitude"> Latitud del país. </param>
        /// <param name="longitude"> Longitud del país. </param>
        public Pais(string countryCode, string countryName, float? latitude, float? longitude)
        {
            CountryCode = countryCode;
            CountryName = countryName;
            Latitude = latitude;
            Longitude = longitude;
        }

        /// <summary>
        /// Builds a Pais from one JSON object. Coordinates are optional and a JSON null leaves them
        /// null.
        /// </summary>
        internal static Pais DeserializePais(JsonElement element)
        {
            Azure.Core.Optional<string> countryCode = default;
            Azure.Core.Optional<string> countryName = default;
            Azure.Core.Optional<float> latitude = default;
            Azure.Core.Optional<float> longitude = default;
            foreach (var property in element.EnumerateObject())
            {
                // Codes and names have no null check, and GetString gives null for a JSON null.
                if (property.NameEquals("countryCode"))
                {
                    countryCode = property.Value.GetString();
                    continue;
                }
                if (property.NameEquals("countryName"))
                {
                    countryName = property.Value.GetString();
                    continue;
                }
                if (property.NameEquals("latitude"))
                {
                    if (property.Value.ValueKind == JsonValueKind.Null)
                    {
                        continue;
                    }
                    // GetSingle narrows to float, so about seven significant digits remain. That
                    // is enough for a country centre but not for exact points.
                    latitude = property.Value.GetSingle();
                    continue;
                }
                if (property.NameEquals("longitude"))
                {
                    if (property.Value.ValueKind == JsonValueKind.Null)
                    {
                        continue;
                    }
                    longitude = property.Value.GetSingle();
                    continue;
                }
            }
            // A missing country code produces a Pais whose CountryCode is null, so callers keying
            // by code must allow for it.
            return new Pais(countryCode.Value, countryName.Value, Azure.Core.Optional.ToNullable(latitude), Azure.Core.Optional.ToNullable(longitude));
        }
    }
}
