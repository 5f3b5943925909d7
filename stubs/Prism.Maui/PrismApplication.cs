// Stand-in for Prism.Maui (not served here): only the members this app calls.
using Microsoft.Extensions.DependencyInjection;
using Prism.Ioc;
using Prism.Navigation;
using Prism.Services;

[assembly: XmlnsDefinition("http://prismlibrary.com", "Prism")]
[assembly: XmlnsDefinition("http://prismlibrary.com", "Prism.Navigation")]

namespace Prism;

public class PrismApplication : Application
{
    bool _initialized;

    protected override Window CreateWindow(IActivationState? activationState)
    {
        var services = activationState!.Context.Services;
        var prism = services.GetRequiredService<PrismAppBuilder>();
        prism.Container.SetProvider(services);
        var window = new Window();
        if (!_initialized) { _initialized = true; prism.Initialized?.Invoke(); }
        _ = prism.AppStart?.Invoke(prism.Container, new NavigationService(services, window, null));
        return window;
    }
}

public class PrismAppBuilder(IContainerExtension container, IServiceCollection services)
{
    internal IContainerExtension Container => container;
    internal Action? Initialized;
    internal Func<IContainerProvider, INavigationService, Task>? AppStart;

    public PrismAppBuilder RegisterTypes(Action<IContainerRegistry> register) { register(container); return this; }
    public PrismAppBuilder ConfigureServices(Action<IServiceCollection> configure) { configure(services); return this; }
    public PrismAppBuilder OnInitialized(Action action) { Initialized = action; return this; }
    public PrismAppBuilder OnAppStart(Func<IContainerProvider, INavigationService, Task> start) { AppStart = start; return this; }
}

public static class PrismMauiAppBuilderExtensions
{
    public static MauiAppBuilder UsePrism(this MauiAppBuilder builder, IContainerExtension containerExtension, Action<PrismAppBuilder> configure)
    {
        containerExtension.SetServices(builder.Services);
        var prism = new PrismAppBuilder(containerExtension, builder.Services);
        configure(prism);
        builder.Services.AddSingleton(prism).AddSingleton<IPageDialogService, PageDialogService>();
        return builder;
    }
}
