// Int-valued extensible enum of the API client: ToString() and JSON give the number.
using System.Globalization;
using System.Text.Json.Serialization;

namespace Antenas.Maui.ApiClient.Models
{
    [JsonConverter(typeof(IntEnumJsonConverter<AntenaDistanciaOrigen>))]
    public readonly record struct AntenaDistanciaOrigen(int Value) : IIntEnum<AntenaDistanciaOrigen>
    {
        static AntenaDistanciaOrigen IIntEnum<AntenaDistanciaOrigen>.Create(int value) => new(value);

        public override string ToString() => Value.ToString(CultureInfo.InvariantCulture);
    }
}
