// Stand-in for Prism.Maui (not served here): only the members this app calls.
using Microsoft.Extensions.DependencyInjection;

namespace Prism.Ioc;

public interface IContainerRegistry
{
    void RegisterSingleton<TFrom, TTo>() where TTo : TFrom;
    void RegisterInstance<T>(T instance);
}

public interface IContainerProvider
{
    object Resolve(Type type);
}

public interface IContainerExtension : IContainerRegistry, IContainerProvider
{
    void SetServices(IServiceCollection services);
    void SetProvider(IServiceProvider provider);
}

record ViewRegistration(string Name, Type View, Type? ViewModel);

public static class NavigationRegistrationExtensions
{
    public static IServiceCollection RegisterForNavigation<TView>(this IServiceCollection services) where TView : Page =>
        Register(services, typeof(TView), null);

    public static IServiceCollection RegisterForNavigation<TView, TViewModel>(this IServiceCollection services) where TView : Page =>
        Register(services, typeof(TView), typeof(TViewModel)).AddTransient(typeof(TViewModel));

    static IServiceCollection Register(IServiceCollection services, Type view, Type? vm) =>
        services.AddTransient(view).AddSingleton(new ViewRegistration(view.Name, view, vm));
}
