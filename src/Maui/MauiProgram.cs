using Azure.Core.Pipeline;
using CommunityToolkit.Maui;
using Microsoft.Extensions.Logging;
using SkiaSharp.Views.Maui.Controls.Hosting;
using Antenas.Forms.Controls;
using Antenas.Forms.Droid.Services;
using AdsService = Antenas.Forms.Services.AdsService;
using Antenas.Forms.Interfaces;
using Antenas.Maui.ApiClient;
using CommunityToolkit.Maui.Core;
using Antenas.Forms.Services;
using Antenas.Forms.Views;
using Prism;
using Prism.DryIoc;
using Prism.Ioc;
using Prism.Navigation;
using System.Net;
using Microsoft.Maui.ApplicationModel;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Microsoft.AppCenter;
using Antenas.Forms.ViewModels;

namespace Antenas.Maui;
public static class MauiProgram
{
    public static MauiApp CreateMauiApp()
    {
        var builder = MauiApp.CreateBuilder();
        builder
        .UseMauiApp<App>()
    .UseMauiCommunityToolkit()
    .UseSkiaSharp(true)
    .ConfigureMauiHandlers(config =>
            {
#if ANDROID
                // AdControlView is rendered by the Android ad view handler.
                config.AddHandler<AdControlView, Maui.Platforms.Android.Handlers.AdViewHandler>();
#endif
            })
    .UsePrism(new DryIocContainerExtension(), prism => prism.RegisterTypes(container =>
    {

        container.RegisterSingleton<IAdsService, AdsService>();
        container.RegisterSingleton<IInAppBillingHelper, InAppBillingHelper>();
        container.RegisterSingleton<IReviewService, ReviewService>();
        container.RegisterSingleton<IDataService, DataService>();
        container.RegisterSingleton<IAntena, AntenaService>();

        container.RegisterSingleton<IPopupService, PopupService>();
        container.RegisterSingleton<ILocationService, GoogleLocationService>();
        container.RegisterSingleton<INativeInAppBilling, GoogleInAppBilling>();
        container.RegisterSingleton<INativeReviewService, GoogleStoreReviewService>();


        // Gzip and deflate are requested only when the handler supports automatic decompression,
        // so the API client still works on handlers that do not.
        HttpClientHandler handler = new HttpClientHandler();
        if (handler.SupportsAutomaticDecompression)
        {
            handler.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
        }

        var clientDiagnostics = new ClientDiagnostics(new DataService.MyClientOptions());
        // The pipeline is built from the transport alone, with no extra per-call or per-retry
        // policies.
        var httpPipeline = new HttpPipeline(new HttpClientTransport(handler), null, null);

        // A single REST client instance is shared by every resolve of IAntenasApiRestClient.
        var restClient = new AntenasApiRestClient(clientDiagnostics, httpPipeline, new Uri(Constantes.Servidor("https://api.example")));
        container.RegisterInstance<IAntenasApiRestClient>(restClient);

    })
    .ConfigureServices(containerRegistry =>
    {
        containerRegistry.RegisterForNavigation<NavigationPage>();
        containerRegistry.RegisterForNavigation<MasterPage, MasterPageViewModel>();
        containerRegistry.RegisterForNavigation<MainPage, MainPageViewModel>();
        containerRegistry.RegisterForNavigation<SuscripcionPage, SuscripcionPageViewModel>();
        containerRegistry.RegisterForNavigation<AboutPage, AboutPageViewModel>();
        containerRegistry.RegisterForNavigation<IntroPage, IntroPageViewModel>();
        containerRegistry.RegisterForNavigation<ListaAntenasPage, ListaAntenasPageViewModel>();
    })
    .OnInitialized(() => { })
    .OnAppStart(async (container, navigationService) =>
    {

        // Cargar preferencia de tema
        var theme = Microsoft.Maui.Storage.Preferences.Get("UserAppTheme", "Unspecified");

        // A failure while reading or applying the theme is reported to App Center and startup
        // continues to the first navigation.
        try
        {
            if (Enum.TryParse(theme, out AppTheme parsedTheme) &&
               (parsedTheme == AppTheme.Light || parsedTheme == AppTheme.Dark))
            {
                Application.Current.UserAppTheme = parsedTheme;
            }
        }
        catch(Exception ex)
        {
            Crashes.TrackError(ex);
        }

        // Navegación inicial
        var navResult = !Microsoft.Maui.Storage.Preferences.ContainsKey("IntroShown")
            ? await navigationService.NavigateAsync("IntroPage")
            : await navigationService.NavigateAsync("/MasterPage/NavigationPage/MainPage");
        // A failed first navigation only breaks into an attached debugger; without one the app
        // keeps running with no page change.
        if (!navResult.Success) System.Diagnostics.Debugger.Break();
    }))
    .ConfigureFonts(fonts =>
    {
        fonts.AddFont("OpenSans-Regular.ttf", "OpenSansRegular");
        fonts.AddFont("OpenSans-Semibold.ttf", "OpenSansSemibold");
        fonts.AddFont("fa_regular_400.otf", "FARegular");
        fonts.AddFont("fa_solid_900.otf", "FASolid");

    })
    .ConfigureEssentials(essentials =>
    {
        essentials.UseMapServiceToken("YOUR_MAP_SERVICE_TOKEN");
    });

        // The preferences popup is registered through MAUI services, not the Prism container, and
        // gets a new instance per request.
        builder.Services.AddTransientPopup<PreferenciasPage, PreferenciasPageViewModel>();

        return builder.Build();
    }
}
