// Stand-in for Prism.DryIoc.Maui (not served here): the container hands on to Microsoft.Extensions.DependencyInjection.
using Microsoft.Extensions.DependencyInjection;
using Prism.Ioc;

namespace Prism.DryIoc;

public class DryIocContainerExtension : IContainerExtension
{
    IServiceCollection _services;
    IServiceProvider _provider;

    public void SetServices(IServiceCollection services) => _services = services;
    public void SetProvider(IServiceProvider provider) => _provider = provider;
    public void RegisterSingleton<TFrom, TTo>() where TTo : TFrom => _services.AddSingleton(typeof(TFrom), typeof(TTo));
    public void RegisterInstance<T>(T instance) => _services.AddSingleton(typeof(T), instance!);
    public object Resolve(Type type) => _provider.GetRequiredService(type);
}
