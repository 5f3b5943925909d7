// Int-valued extensible enum of the API client: ToString() and JSON give the number.
using System.Globalization;
using System.Text.Json.Serialization;

namespace Antenas.Maui.ApiClient.Models
{
    [JsonConverter(typeof(IntEnumJsonConverter<MccMncType>))]
    public readonly record struct MccMncType(int Value) : IIntEnum<MccMncType>
    {
        static MccMncType IIntEnum<MccMncType>.Create(int value) => new(value);

        public override string ToString() => Value.ToString(CultureInfo.InvariantCulture);
    }
}
