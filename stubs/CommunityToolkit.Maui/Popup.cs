// Stand-in for CommunityToolkit.Maui (not served here): only the members this app calls.
namespace CommunityToolkit.Maui.Views;

public class Popup : ContentView
{
    internal INavigation? Host;
    internal TaskCompletionSource<object?>? Closed;

    public async Task CloseAsync(object? result = null, CancellationToken token = default)
    {
        var closed = Interlocked.Exchange(ref Closed, null);
        if (closed == null) return;
        await MainThread.InvokeOnMainThreadAsync(() => Host!.PopModalAsync());
        closed.TrySetResult(result);
    }
}
