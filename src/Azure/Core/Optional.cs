// Part of the shared source that generated Azure clients carry: the Optional helpers the API client calls.
namespace Azure.Core
{
    internal readonly struct Optional<T>
    {
        public Optional(T value)
        {
            Value = value;
            HasValue = true;
        }

        public T Value { get; }
        public bool HasValue { get; }

        public static implicit operator Optional<T>(T value) => new(value);
    }

    internal static class Optional
    {
        public static T? ToNullable<T>(Optional<T> optional) where T : struct => optional.HasValue ? optional.Value : null;
    }
}
