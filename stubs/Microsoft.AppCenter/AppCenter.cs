// Stand-in for Microsoft.AppCenter, .Crashes and .Analytics (not served here): only the members this app calls.
// Reports are printed to standard error, one line each.
namespace Microsoft.AppCenter
{
    public static class AppCenterLog
    {
        public static void Print(string kind, string what, IDictionary<string, string>? properties) =>
            Console.Error.WriteLine($"AppCenter {kind}: {what}" +
                (properties == null ? "" : " {" + string.Join(", ", properties.Select(p => p.Key + "=" + p.Value)) + "}"));
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
        public static void TrackError(Exception exception, IDictionary<string, string>? properties = null) =>
            AppCenterLog.Print("error", exception.GetType().FullName + ": " + exception.Message.ReplaceLineEndings(" "), properties);
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        public static void TrackEvent(string name, IDictionary<string, string>? properties = null) =>
            AppCenterLog.Print("event", name, properties);
    }
}
