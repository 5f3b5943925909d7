#nullable disable

using System.Text.Json;
using Azure.Core;

namespace Antenas.Maui.ApiClient.Models
{
    /// <summary> Modelo para listar la información de una antena o torre. </summary>
    public class Antena
    {
        /// <summary> Identificador de la antena. </summary>
        public int? Id { get; }

        public AntenaOrigen? Origen { get; }
        /// <summary> Latitud. </summary>
        public double? Latitud { get; }
        /// <summary> Longitud. </summary>
        public double? Longitud { get; }
        /// <summary> Titulo asociado a las antenas. </summary>
        public string Titulo { get; }
        /// <summary> Descripción de las antenas. </summary>
        public string Descripcion { get; }
        /// <summary> MccMnc de la antena principal. </summary>
        public int? MccMncId { get; }
        public int? Area { get; }
        public long? Cell { get; }

        /// <summary> Initializes a new instance of <see cref="Antena"/>. </summary>
        public Antena()
        {
        }

        /// <summary> Initializes a new instance of <see cref="Antena"/>. </summary>
        /// <param name="id"> Identificador de la antena. </param>
        /// <param name="origen"></param>
        /// <param name="latitud"> Latitud. </param>
        /// <param name="longitud"> Longitud. </param>
        /// <param name="titulo"> Titulo asociado a las antenas. </param>
        /// <param name="descripcion"> Descripción de las antenas. </param>
        /// <param name="mccMncId"> MccMnc de la antena principal. </param>
        /// <param name="area"></param>
        /// <param name="cell"></param>
        public Antena(int? id, AntenaOrigen? origen, double? latitud, double? longitud, string titulo, string descripcion, int? mccMncId, int? area, long? cell)
        {
            Id = id;
            Origen = origen;
            Latitud = latitud;
            Longitud = longitud;
            Titulo = titulo;
            Descripcion = descripcion;
            MccMncId = mccMncId;
            Area = area;
            Cell = cell;
        }

        /// <summary>
        /// Builds an Antena from one JSON object. Properties may arrive in any order, unknown names
        /// are skipped, and any field that is absent stays null in the result.
        /// </summary>
        internal static Antena DeserializeAntena(JsonElement element)
        {
            // Optional starts unset, so a property the payload never sends becomes null rather
            // than 0 or 0.0 through Optional.ToNullable.
            Optional<int> id = default;
            Optional<AntenaOrigen> origen = default;
            Optional<double> latitud = default;
            Optional<double> longitud = default;
            Optional<string> titulo = default;
            Optional<string> descripcion = default;
            Optional<int> mccMncId = default;
            Optional<int> area = default;
            Optional<long> cell = default;
            foreach (var property in element.EnumerateObject())
            {
                if (property.NameEquals("id"))
                {
                    // An explicit JSON null is treated the same as an absent property; calling
                    // GetInt32 on it would throw InvalidOperationException.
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
                    // The raw integer is wrapped as it stands, so a value the client does not list
                    // still deserializes instead of failing.
                    origen = new AntenaOrigen(property.Value.GetInt32());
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
                if (property.NameEquals("titulo"))
                {
                    // Strings have no null check because GetString returns null for a JSON null,
                    // which leaves titulo null.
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
                    // Cell is read as Int64, so values above int.MaxValue fit, while Area uses
                    // Int32 and would throw on them.
                    cell = property.Value.GetInt64();
                    continue;
                }
            }
            // For strings, Value of an unset Optional is null, so a missing titulo or descripcion
            // yields a null property.
            return new Antena(Optional.ToNullable(id), Optional.ToNullable(origen), Optional.ToNullable(latitud), Optional.ToNullable(longitud), titulo.Value, descripcion.Value, Optional.ToNullable(mccMncId), Optional.ToNullable(area), Optional.ToNullable(cell));
        }
    }
}
