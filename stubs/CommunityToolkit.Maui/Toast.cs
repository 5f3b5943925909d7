// Stand-in for CommunityToolkit.Maui.Alerts (not served here): only the members this app calls.
// A toast is shown by printing its text.
using CommunityToolkit.Maui.Core;

namespace CommunityToolkit.Maui.Alerts;

public class Toast : IToast
{
    string text = "";

    public static IToast Make(string message, ToastDuration duration = ToastDuration.Short, double textSize = 14) =>
        new Toast { text = message };

    public Task Show(CancellationToken token = default)
    {
        Console.WriteLine("Toast: " + text);
        return Task.CompletedTask;
    }
}
