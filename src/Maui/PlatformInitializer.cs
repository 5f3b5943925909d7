/*
 * Registers Google-backed location, in-app billing and store review services as singletons in a
 * Microsoft dependency-injection service collection.
 */
using Microsoft.Extensions.DependencyInjection;
using Antenas.Forms.Droid.Services;
using Antenas.Forms.Interfaces;
using Prism.Ioc;

namespace Antenas.Maui;


public static class PlatformInitializer
{
    public static void RegisterTypes(IServiceCollection containerRegistry)
    {
        // Each interface resolves to one shared instance per built service provider.
        containerRegistry.AddSingleton<ILocationService, GoogleLocationService>();
        containerRegistry.AddSingleton<INativeInAppBilling, GoogleInAppBilling>();
        containerRegistry.AddSingleton<INativeReviewService, GoogleStoreReviewService>();
    }
}
