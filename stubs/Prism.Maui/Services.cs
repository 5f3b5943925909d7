// Stand-in for Prism.Maui (not served here): only the members this app calls.
namespace Prism.Services;

public interface IPageDialogService
{
    Task DisplayAlertAsync(string title, string message, string cancelButton);
    Task<bool> DisplayAlertAsync(string title, string message, string acceptButton, string cancelButton);
}

// Shows alerts through the topmost page of the app's window.
class PageDialogService(IApplication app) : IPageDialogService
{
    public Task DisplayAlertAsync(string title, string message, string cancelButton) =>
        MainThread.InvokeOnMainThreadAsync(() => TopPage().DisplayAlertAsync(title, message, cancelButton));

    public Task<bool> DisplayAlertAsync(string title, string message, string acceptButton, string cancelButton) =>
        MainThread.InvokeOnMainThreadAsync(() => TopPage().DisplayAlertAsync(title, message, acceptButton, cancelButton));

    Page TopPage()
    {
        var root = ((Application)app).Windows[0].Page!;
        var page = root.Navigation.ModalStack.LastOrDefault() ?? root;
        while (true)
        {
            var inner = page switch { FlyoutPage f => f.Detail, NavigationPage n => n.CurrentPage, _ => null };
            if (inner is null) return page;
            page = inner;
        }
    }
}
