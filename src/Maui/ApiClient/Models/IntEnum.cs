// Shared pattern of the API's int-valued extensible enums: written and read as their number in JSON.
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Antenas.Maui.ApiClient.Models
{
    internal interface IIntEnum<TSelf> where TSelf : struct, IIntEnum<TSelf>
    {
        int Value { get; }
        static abstract TSelf Create(int value);
    }

    internal sealed class IntEnumJsonConverter<T> : JsonConverter<T> where T : struct, IIntEnum<T>
    {
        public override T Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options) => T.Create(reader.GetInt32());

        public override void Write(Utf8JsonWriter writer, T value, JsonSerializerOptions options) => writer.WriteNumberValue(value.Value);
    }
}
