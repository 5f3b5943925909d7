// Int-valued extensible enum of the API client: ToString() and JSON give the number.
using System.Globalization;
using System.Text.Json.Serialization;

namespace Antenas.Maui.ApiClient.Models
{
    [JsonConverter(typeof(IntEnumJsonConverter<Enum0>))]
    public readonly record struct Enum0(int Value) : IIntEnum<Enum0>
    {
        static Enum0 IIntEnum<Enum0>.Create(int value) => new(value);

        public override string ToString() => Value.ToString(CultureInfo.InvariantCulture);
    }
}
