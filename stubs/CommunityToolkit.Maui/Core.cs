// Stand-in for CommunityToolkit.Maui.Core (not served here): only the members this app calls.
using System.ComponentModel;

namespace CommunityToolkit.Maui.Core;

public interface IPopupService
{
    Task<object?> ShowPopupAsync<TViewModel>(CancellationToken token = default) where TViewModel : INotifyPropertyChanged;
    Task ClosePopupAsync(object? result = null);
}

public enum ToastDuration { Short, Long }

public interface IToast
{
    Task Show(CancellationToken token = default);
}
