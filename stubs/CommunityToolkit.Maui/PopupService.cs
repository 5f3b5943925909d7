// Stand-in for CommunityToolkit.Maui (not served here): only the members this app calls.
// A shown popup is wrapped in a ContentPage pushed modally on the first window's page until it closes.
using System.Collections.Concurrent;
using System.ComponentModel;
using CommunityToolkit.Maui.Core;
using CommunityToolkit.Maui.Views;

namespace CommunityToolkit.Maui;

public class PopupService(IServiceProvider services) : IPopupService
{
    internal static readonly ConcurrentDictionary<Type, Type> Views = new();
    readonly List<Popup> open = [];

    public async Task<object?> ShowPopupAsync<TViewModel>(CancellationToken token = default) where TViewModel : INotifyPropertyChanged
    {
        var popup = (Popup)services.GetRequiredService(Views[typeof(TViewModel)]);
        if (popup.BindingContext is not TViewModel)
            popup.BindingContext = services.GetRequiredService<TViewModel>();
        var closed = new TaskCompletionSource<object?>();
        await MainThread.InvokeOnMainThreadAsync(async () =>
        {
            popup.Host = Application.Current!.Windows[0].Page!.Navigation;
            popup.Closed = closed;
            await popup.Host.PushModalAsync(new ContentPage { Content = popup });
        });
        lock (open) open.Add(popup);
        try
        {
            using (token.Register(() => _ = popup.CloseAsync()))
                return await closed.Task;
        }
        finally
        {
            lock (open) open.Remove(popup);
        }
    }

    public Task ClosePopupAsync(object? result = null)
    {
        Popup? last;
        lock (open) last = open.LastOrDefault();
        return last?.CloseAsync(result) ?? Task.CompletedTask;
    }
}
