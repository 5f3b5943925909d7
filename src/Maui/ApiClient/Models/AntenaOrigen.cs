// Int-valued extensible enum of the API client: ToString() and JSON give the number.
using System.Globalization;
using System.Text.Json.Serialization;

namespace Antenas.Maui.ApiClient.Models
{
    [JsonConverter(typeof(IntEnumJsonConverter<AntenaOrigen>))]
    public readonly record struct AntenaOrigen(int Value) : IIntEnum<AntenaOrigen>
    {
        static AntenaOrigen IIntEnum<AntenaOrigen>.Create(int value) => new(value);

        public override string ToString() => Value.ToString(CultureInfo.InvariantCulture);
    }
}
