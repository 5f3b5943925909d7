// Stand-in for Prism.Maui (not served here): only the members this app calls.
using Microsoft.Extensions.DependencyInjection;
using Prism.Ioc;

namespace Prism.Navigation;

public interface INavigationService
{
    Task<INavigationResult> NavigateAsync(string uri, INavigationParameters? parameters = null);
}

public interface INavigationResult
{
    bool Success { get; }
    Exception? Exception { get; }
}

public interface INavigationParameters : IDictionary<string, object> { }

public class NavigationParameters : Dictionary<string, object>, INavigationParameters { }

public interface IInitialize
{
    void Initialize(INavigationParameters parameters);
}

public interface IFlyoutPageOptions
{
    bool IsPresentedAfterNavigation { get; }
}

record NavigationResult(bool Success, Exception? Exception) : INavigationResult;

// Bound to a window, and to a page when a page's view model got it.
class NavigationService(IServiceProvider services, Window window, Page? page) : INavigationService
{
    public Task<INavigationResult> NavigateAsync(string uri, INavigationParameters? parameters = null) =>
        MainThread.InvokeOnMainThreadAsync(() => Go(uri, parameters ?? new NavigationParameters()));

    async Task<INavigationResult> Go(string uri, INavigationParameters parameters)
    {
        try
        {
            var target = Build(uri.Split('/', StringSplitOptions.RemoveEmptyEntries), 0, parameters);
            if (uri.StartsWith('/') || page is null) window.Page = target;
            else if (page is FlyoutPage flyout) { flyout.Detail = target; Present(flyout); }
            else if (page.Parent is NavigationPage nav) await nav.PushAsync(target);
            else window.Page = target;
            return new NavigationResult(true, null);
        }
        catch (Exception e)
        {
            return new NavigationResult(false, e);
        }
    }

    Page Build(string[] names, int i, INavigationParameters parameters)
    {
        var reg = services.GetServices<ViewRegistration>().LastOrDefault(r => r.Name == names[i])
            ?? throw new KeyNotFoundException($"'{names[i]}' is not registered for navigation");
        var last = i == names.Length - 1;
        var created = !last && typeof(NavigationPage).IsAssignableFrom(reg.View)
            ? ActivatorUtilities.CreateInstance(services, reg.View, Build(names, i + 1, parameters))
            : services.GetRequiredService(reg.View);
        var view = (Page)created;
        if (reg.ViewModel is not null)
        {
            // The page's own navigation service goes to view models that ask for one.
            var wantsNavigation = reg.ViewModel.GetConstructors().Any(c => c.GetParameters().Any(p => p.ParameterType == typeof(INavigationService)));
            var vm = wantsNavigation
                ? ActivatorUtilities.CreateInstance(services, reg.ViewModel, new NavigationService(services, window, view))
                : ActivatorUtilities.CreateInstance(services, reg.ViewModel);
            view.BindingContext = vm;
            (vm as IInitialize)?.Initialize(parameters);
        }
        if (!last && view is FlyoutPage flyout) { flyout.Detail = Build(names, i + 1, parameters); Present(flyout); }
        else if (!last && view is not NavigationPage) throw new NotSupportedException($"'{names[i]}' cannot hold '{names[i + 1]}'");
        return view;
    }

    static void Present(FlyoutPage flyout)
    {
        var options = new[] { flyout, flyout.Flyout, flyout.BindingContext, flyout.Flyout?.BindingContext }.OfType<IFlyoutPageOptions>().FirstOrDefault();
        if (options is not null) flyout.IsPresented = options.IsPresentedAfterNavigation;
    }
}
