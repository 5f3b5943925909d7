/*
 * Holds one antenna row from the API together with its distance, brand and operator, as an object
 * whose properties cannot change after construction. There are two ways to build it from JSON:
 * System.Text.Json calls the constructor marked JsonConstructor and binds JSON names through the
 * JsonPropertyName attributes, while DeserializeAntenaDistancia walks a JsonElement by hand and
 * calls the same constructor. Both paths must agree on the JSON names, so a property rename has to
 * be made in the attribute, in the constructor parameter and in the string tested by NameEquals. A
 * missing or null number comes out as a null property.
 */
#nullable disable

using System.Text.Json;
using System.Text.Json.Serialization;

namespace Antenas.Maui.ApiClient.Models
{
    /// <summary> Modelo para listar la información de una antena o torre. </summary>
    public class AntenaDistancia
    {
        /// <summary> Identificador de la antena. </summary>
        [JsonPropertyName("id")]
        public int? Id { get; }
        /// <summary>
        /// Origen is a nullable value type built from a JSON integer, so an absent origin stays
        /// null instead of taking a default enum value.
        /// </summary>
        [JsonPropertyName("origen")]
        public AntenaDistanciaOrigen? Origen { get; }
        /// <summary> Latitud. </summary>
        [JsonPropertyName("latitud")]
        public double? Latitud { get; }
        /// <summary> Longitud. </summary>
        [JsonPropertyName("longitud")]
        public double? Longitud { get; }
        /// <summary> Titulo asociado a las antenas. </summary>
        [JsonPropertyName("titulo")]
        public string Titulo { get; }
        /// <summary> Descripción de las antenas. </summary>
        [JsonPropertyName("descripcion")]
        public string Descripcion { get; }
        /// <summary> MccMnc de la antena principal. </summary>
        [JsonPropertyName("mccMncId")]
        public int? MccMncId { get; }
        /// <summary>
        /// Area is read with GetInt32 while Cell, below, is read with GetInt64, so a cell value
        /// above Int32.MaxValue still fits but the same value in area would throw.
        /// </summary>
        [JsonPropertyName("area")]
        public int? Area { get; }
        [JsonPropertyName("cell")]
        public long? Cell { get; }
        /// <summary>
        /// Distancia is an integer; a JSON value with a fractional part, such as 12.5, makes
        /// GetInt32 throw FormatException rather than round.
        /// </summary>
        [JsonPropertyName("distancia")]
        public int? Distancia { get; }
        [JsonPropertyName("brand")]
        public string Brand { get; }
        [JsonPropertyName("operator")]
        public string Operator { get; }

        /// <summary> Initializes a new instance of <see cref="AntenaDistancia"/>. </summary>
        public AntenaDistancia()
        {
        }

        /// <summary> Initializes a new instance of <see cref="AntenaDistancia"/>. </summary>
        /// <param name="id"> Identificador de la antena. </param>
        /// <param name="origen"></param>
        /// <param name="latitud"> Latitud. </param>
        /// <param name="longitud"> Longitud. </param>
        /// <param name="titulo"> Titulo asociado a las antenas. </param>
        /// <param name="descripcion"> Descripción de las antenas. </param>
        /// <param name="mccMncId"> MccMnc de la antena principal. </param>
        /// <param name="area"></param>
        /// <param name="cell"></param>
        /// <param name="distancia"></param>
        /// <param name="brand"></param>
        /// <param name="operator"></param>
        [JsonConstructor]
        public AntenaDistancia(int? id, AntenaDistanciaOrigen? origen, double? latitud, double? longitud, string titulo, string descripcion, int? mccMncId, int? area, long? cell, int? distancia, string brand, string @operator)
        {
            // System.Text.Json binds each constructor parameter to the property with the same
            // name, ignoring case, and @operator counts as the name "operator"; renaming a
            // parameter so that it no longer matches a property breaks that binding.
            Id = id;
            Origen = origen;
            Latitud = latitud;
            Longitud = longitud;
            Titulo = titulo;
            Descripcion = descripcion;
            MccMncId = mccMncId;
            Area = area;
            Cell = cell;
            Distancia = distancia;
            Brand = brand;
            Operator = @operator;
        }

        /// <summary>
        /// Only code in the same assembly can call this method. It reads an object element property
        /// by property, matching names with an exact, case-sensitive comparison, so "Id" or "ID" is
        /// not recognised and is ignored.
        /// </summary>
        internal static AntenaDistancia DeserializeAntenaDistancia(JsonElement element)
        {
            // Each Optional starts undefined, and a field stays undefined unless its property is
            // present with a usable value; ToNullable later turns an undefined field into null.
            Azure.Core.Optional<int> id = default;
            Azure.Core.Optional<AntenaDistanciaOrigen> origen = default;
            Azure.Core.Optional<double> latitud = default;
            Azure.Core.Optional<double> longitud = default;
            Azure.Core.Optional<string> titulo = default;
            Azure.Core.Optional<string> descripcion = default;
            Azure.Core.Optional<int> mccMncId = default;
            Azure.Core.Optional<int> area = default;
            Azure.Core.Optional<long> cell = default;
            Azure.Core.Optional<int> distancia = default;
            Azure.Core.Optional<string> brand = default;
            Azure.Core.Optional<string> @operator = default;
            // Each name is matched against the known keys in turn and stops at the first hit;
            // unknown names match nothing and are skipped, and a key that occurs twice is
            // overwritten by its later value.
            foreach (var property in element.EnumerateObject())
            {
                if (property.NameEquals("id"))
                {
                    // An explicit JSON null is skipped so the field stays undefined; without this
                    // check GetInt32 would throw InvalidOperationException on a Null value kind.
                    if (property.Value.ValueKind == JsonValueKind.Null)
                    {
                        continue;
                    }
                    id = property.Value.GetInt32();
                    continue;
                }
                if (property.NameEquals("origen"))
                {
                    if (property.Value.ValueKind == JsonValueKind.Null)
                    {
                        continue;
                    }
                    // The raw integer is wrapped in AntenaDistanciaOrigen with no range check, so
                    // an unlisted number still produces a value.
                    origen = new AntenaDistanciaOrigen(property.Value.GetInt32());
                    continue;
                }
                if (property.NameEquals("latitud"))
                {
                    if (property.Value.ValueKind == JsonValueKind.Null)
                    {
                        continue;
                    }
                    latitud = property.Value.GetDouble();
                    continue;
                }
                if (property.NameEquals("longitud"))
                {
                    if (property.Value.ValueKind == JsonValueKind.Null)
                    {
                        continue;
                    }
                    longitud = property.Value.GetDouble();
                    continue;
                }
                // String fields need no null check because GetString returns null for a JSON null;
                // a number or object here makes GetString throw InvalidOperationException.
                if (property.NameEquals("titulo"))
                {
                    titulo = property.Value.GetString();
                    continue;
                }
                if (property.NameEquals("descripcion"))
                {
                    descripcion = property.Value.GetString();
                    continue;
                }
                if (property.NameEquals("mccMncId"))
                {
                    if (property.Value.ValueKind == JsonValueKind.Null)
                    {
                        continue;
                    }
                    mccMncId = property.Value.GetInt32();
                    continue;
                }
                if (property.NameEquals("area"))
                {
                    if (property.Value.ValueKind == JsonValueKind.Null)
                    {
                        continue;
                    }
                    area = property.Value.GetInt32();
                    continue;
                }
                if (property.NameEquals("cell"))
                {
                    if (property.Value.ValueKind == JsonValueKind.Null)
                    {
                        continue;
                    }
                    // Cell uses GetInt64, so identifiers up to Int64.MaxValue are accepted.
                    cell = property.Value.GetInt64();
                    continue;
                }
                if (property.NameEquals("distancia"))
                {
                    if (property.Value.ValueKind == JsonValueKind.Null)
                    {
                        continue;
                    }
                    distancia = property.Value.GetInt32();
                    continue;
                }
                if (property.NameEquals("brand"))
                {
                    brand = property.Value.GetString();
                    continue;
                }
                if (property.NameEquals("operator"))
                {
                    @operator = property.Value.GetString();
                    continue;
                }
            }
            // Numeric fields pass through ToNullable and strings through Value. For example,
            // {"id":5,"distancia":null,"brand":"X"} gives Id 5, Distancia null, Latitud null and
            // Brand "X".
            return new AntenaDistancia(Azure.Core.Optional.ToNullable(id), Azure.Core.Optional.ToNullable(origen), Azure.Core.Optional.ToNullable(latitud), Azure.Core.Optional.ToNullable(longitud), titulo.Value, descripcion.Value, Azure.Core.Optional.ToNullable(mccMncId), Azure.Core.Optional.ToNullable(area), Azure.Core.Optional.ToNullable(cell), Azure.Core.Optional.ToNullable(distancia), brand.Value, @operator.Value);
        }
    }
}
