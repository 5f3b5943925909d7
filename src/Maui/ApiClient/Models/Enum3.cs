// Int-valued extensible enum of the API client: ToString() and JSON give the number.
using System.Globalization;
using System.Text.Json.Serialization;

namespace Antenas.Maui.ApiClient.Models
{
    [JsonConverter(typeof(IntEnumJsonConverter<Enum3>))]
    public readonly record struct Enum3(int Value) : IIntEnum<Enum3>
    {
        static Enum3 IIntEnum<Enum3>.Create(int value) => new(value);

        public override string ToString() => Value.ToString(CultureInfo.InvariantCulture);
    }
}
