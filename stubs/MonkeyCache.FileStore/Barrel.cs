// Stand-in for MonkeyCache.FileStore (not served here): only the members this app calls.
// Each key is one file under the cache folder: the expiry (UTC ticks) on the first line, then the JSON value.
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;
using Microsoft.Maui.Storage;

namespace MonkeyCache
{
    public interface IBarrel
    {
        void Add<T>(string key, T data, TimeSpan expireIn, JsonTypeInfo<T> jsonTypeInfo);
        T? Get<T>(string key, JsonTypeInfo<T> jsonTypeInfo);
        bool IsExpired(string key);
    }
}

namespace MonkeyCache.FileStore
{
    public class Barrel : IBarrel
    {
        public static string ApplicationId { get; set; } = "";
        public static IBarrel Current { get; } = new Barrel();

        static string PathOf(string key)
        {
            var dir = Path.Combine(FileSystem.CacheDirectory, ApplicationId);
            Directory.CreateDirectory(dir);
            return Path.Combine(dir, Uri.EscapeDataString(key));
        }

        string[]? Read(string key)
        {
            lock (this)
            {
                var path = PathOf(key);
                return File.Exists(path) ? File.ReadAllText(path).Split('\n', 2) : null;
            }
        }

        public void Add<T>(string key, T data, TimeSpan expireIn, JsonTypeInfo<T> jsonTypeInfo)
        {
            var text = DateTime.UtcNow.Add(expireIn).Ticks + "\n" + JsonSerializer.Serialize(data, jsonTypeInfo);
            lock (this)
            {
                var path = PathOf(key);
                File.WriteAllText(path + ".tmp", text);
                File.Move(path + ".tmp", path, true);
            }
        }

        public T? Get<T>(string key, JsonTypeInfo<T> jsonTypeInfo)
        {
            var parts = Read(key);
            return parts == null ? default : JsonSerializer.Deserialize(parts[1], jsonTypeInfo);
        }

        public bool IsExpired(string key)
        {
            var parts = Read(key);
            return parts == null || long.Parse(parts[0]) < DateTime.UtcNow.Ticks;
        }
    }
}
