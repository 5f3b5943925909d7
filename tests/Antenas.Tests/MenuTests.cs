/*
 * Tests the app's menu and purchase flows by driving a hosted app instance. Elegir picks a menu
 * entry by page name, runs the selection command through host.RunAsync, and returns the page now
 * shown in the detail navigation stack. Each test starts a fresh host with the intro view and
 * reaches a page through Elegir. It then runs view model commands and checks service state or the
 * lines the host records. The billing service is cast to GoogleInAppBilling so tests can add
 * purchases or mark the store unavailable.
 */
using Antenas.Forms.Droid.Services;
using Antenas.Forms.Interfaces;
using Antenas.Forms.Models;
using Antenas.Forms.ViewModels;
using Antenas.Forms.Views;
using Antenas.Host;

namespace Antenas.Tests;

public class MenuTests
{
    public static async Task<Page> Elegir(AntenasHost host, string pagina)
    {
        var master = (MasterPage)host.Window.Page;
        var vm = (MasterPageViewModel)master.BindingContext;
        await host.RunAsync(() =>
        {
            // Single throws unless exactly one menu entry has this page name.
            vm.MenuSeleccionado = vm.Menu.Single(m => m.Pagina == pagina);
            return vm.ItemSeleccionadoCommand.ExecuteAsync(null);
        });
        // Choosing an entry must also close the menu pane.
        Assert.False(master.IsPresented);
        return ((NavigationPage)master.Detail).CurrentPage;
    }

    [Fact]
    public async Task CadaOpcionDelMenuMuestraSuPaginaConSuViewModel()
    {
        using var host = Entorno.Iniciar(introVista: true);
        // Every entry is chosen in turn on the same host.
        foreach (var item in ((MasterPageViewModel)host.Window.Page.BindingContext).Menu)
        {
            var pagina = await Elegir(host, item.Pagina);
            // Naming convention check: the entry "AboutPage" must show an AboutPage bound to an
            // AboutPageViewModel.
            Assert.Equal(item.Pagina, pagina.GetType().Name);
            Assert.Equal(item.Pagina + "ViewModel", pagina.BindingContext.GetType().Name);
        }
    }

    [Fact]
    public async Task SuscripcionMuestraElPrecioYSoloUnaCompraRealQuitaLaPublicidad()
    {
        using var host = Entorno.Iniciar(introVista: true);
        var vm = (SuscripcionPageViewModel)(await Elegir(host, "SuscripcionPage")).BindingContext;
        // The price loads asynchronously, so the test polls until it appears.
        await host.Esperar(() => vm.ValorSuscripcion == "US$ 1,99");

        var ads = host.Servicio<IAdsService>();
        // The store has no purchase yet, so buying fails and ads stay visible.
        Assert.False(await host.RunAsync(() => ads.Comprar(PurchaseType.RemoveAds)));
        Assert.True(ads.AdsVisible);

        var tienda = (GoogleInAppBilling)host.Servicio<INativeInAppBilling>();
        // A purchased "devsupport" product in the store is enough for restoring purchases to hide
        // ads.
        tienda.Compras.Add(new Producto { ProductId = "devsupport", State = TipoEstado.Comprado });
        await host.RunAsync(() => vm.RestaurarComprasCommand.ExecuteAsync(null));
        Assert.False(ads.AdsVisible);
    }

    [Fact]
    public async Task SinTiendaComprarAvisaYDevuelveFalse()
    {
        using var host = Entorno.Iniciar(introVista: true);
        ((GoogleInAppBilling)host.Servicio<INativeInAppBilling>()).TiendaDisponible = false;
        Assert.False(await host.RunAsync(() => host.Servicio<IAdsService>().Comprar(PurchaseType.RemoveAds)));
        // The failure is reported as a recorded alert line containing the localized
        // store-unavailable message.
        Assert.Contains(host.Lines, l => l.StartsWith("Alerta:") && l.Contains(Antenas.Maui.Resources.Strings.AppResources.StoreNotAvailable));
    }

    [Fact]
    public async Task AcercaDeAbreLaTiendaYLasOtrasApps()
    {
        using var host = Entorno.Iniciar(introVista: true);
        var vm = (AboutPageViewModel)(await Elegir(host, "AboutPage")).BindingContext;
        await host.RunAsync(() => vm.CalificarCommand.ExecuteAsync(null));
        await host.RunAsync(() => vm.OtrasAppsCommand.ExecuteAsync(null));
        // Both commands open their targets through the launcher, which the host records as lines.
        Assert.Contains("Launcher: https://play.google.com/store/apps/details?id=com.antenas", host.Lines);
        Assert.Contains("Launcher: https://play.google.com/store/apps/dev?id=DEVELOPER_ID", host.Lines);
    }
}
