/*
 * Drives the map screen, mostly on hosts with a fixed GPS and the intro marked as seen. Mapa waits
 * until the view model is initialized and finds the map view. Mover centres the map and returns
 * the AntenasData antennas inside the new viewport, and Pines polls until the pin labels match
 * those titles. The tests cover pin callouts with distances, the operator search, miles after
 * switching units in the preferences popup, the centre saved when location services are off, the
 * nearest-first list, and the distance text with the notice on a repeated hundred-antenna fill.
 */
using Antenas.Forms.Extensions;
using Antenas.Forms.Interfaces;
using Antenas.Forms.ViewModels;
using Antenas.Forms.Views;
using Antenas.Host;
using AntenasApi;
using CommunityToolkit.Maui.Views;
using CommunityToolkit.Mvvm.Messaging;
using Mapsui;
using Mapsui.Extensions;
using Mapsui.Projections;
using Mapsui.UI.Maui;
using Antena = Antenas.Forms.Models.Antena;

namespace Antenas.Tests;

public class MapaTests
{
    /// <summary>
    /// This value goes to ANTENAS_GPS as latitude then longitude, as CentroGps shows.
    /// </summary>
    const string Gps = "-33.44,-70.65";

    static async Task<(MainPage, MainPageViewModel, MapView)> Mapa(AntenasHost host)
    {
        var page = (MainPage)host.CurrentPage;
        var vm = (MainPageViewModel)page.BindingContext;
        await host.Esperar(() => vm.Inicializado);
        return (page, vm, page.FindByName<MapView>("Mapa"));
    }

    // Moves the map and returns the antennas of the API's data inside the new viewport.
    static async Task<List<AntenasApi.Antena>> Mover(AntenasHost host, MapView mapa, double lat, double lng, int zoom)
    {
        var rect = await host.RunAsync(() =>
        {
            // FromLonLat takes longitude first and returns spherical-mercator metres, and
            // Resolutions[zoom] picks the zoom level by index.
            var (x, y) = SphericalMercator.FromLonLat(lng, lat);
            mapa.Map.Navigator.CenterOnAndZoomTo(new MPoint(x, y), mapa.Map.Navigator.Resolutions[zoom]);
            return mapa.Map.Navigator.Viewport.ToExtent().ToLLRect();
        });
        return AntenasData.Antenas.Where(a => a.Latitud >= rect.lat1 && a.Latitud <= rect.lat2 && a.Longitud >= rect.lng1 && a.Longitud <= rect.lng2).ToList();
    }

    static Task Pines(AntenasHost host, MapView mapa, IEnumerable<AntenasApi.Antena> antenas) =>
        host.Esperar(() => mapa.Pins.Select(p => p.Label).Order().SequenceEqual(antenas.Select(a => a.Titulo).Order()));

    [Fact]
    public async Task ElMapaMuestraUnPinPorAntenaVisibleConSuDistanciaAlGps()
    {
        using var host = Entorno.Iniciar(gps: Gps, introVista: true);
        var (_, vm, mapa) = await Mapa(host);
        Assert.Equal(new LatLng(-33.44, -70.65), vm.CentroGps);

        var visibles = await Mover(host, mapa, -33.45, -70.66, 13);
        Assert.NotEmpty(visibles);
        await Pines(host, mapa, visibles);

        foreach (var pin in await host.RunAsync(() => mapa.Pins.ToList()))
        {
            var a = visibles.Single(v => v.Titulo == pin.Label);
            // The distance is truncated to whole metres from the GPS point. For example, 1534 m
            // shows as "1.5 km" and 640 m as "640 m", with F1 following the current culture.
            var metros = (int)(Location.CalculateDistance(-33.44, -70.65, a.Latitud, a.Longitud, DistanceUnits.Kilometers) * 1000);
            Assert.Equal(a.Titulo, pin.Callout.Title);
            Assert.Equal(a.Descripcion + Environment.NewLine + (metros < 1000 ? $"{metros} m" : $"{metros / 1000D:F1} km"), pin.Callout.Subtitle);
        }
    }

    [Fact]
    public async Task BuscarUnOperadorFiltraElMapaYBorrarLoQuita()
    {
        using var host = Entorno.Iniciar(gps: Gps, introVista: true);
        var (page, vm, mapa) = await Mapa(host);
        var visibles = await Mover(host, mapa, -33.45, -70.66, 12);

        // The bar slides back to its own layout place, wherever that is.
        var barra = page.FindByName<SearchBar>("searchBar");
        await host.Esperar(() => !barra.InputTransparent && !barra.AnimationIsRunning("TranslateToAsync"));
        // Hiding input and arranging the bar at 10,40 gives it a new layout slot. After the
        // message, it must slide back with zero translation to exactly that slot.
        await host.RunAsync(() => { barra.InputTransparent = true; ((IView)barra).Arrange(new Rect(10, 40, 300, 50)); });
        WeakReferenceMessenger.Default.Send(new Antenas.Forms.Models.MostrarFiltroMessage());
        await host.Esperar(() => !barra.InputTransparent && !barra.AnimationIsRunning("TranslateToAsync"));
        Assert.Equal((10d, 40d, 0d, 0d), (barra.X, barra.Y, barra.TranslationX, barra.TranslationY));

        await host.RunAsync(() => vm.Filtrar("entel"));
        var entel = Assert.Single(vm.ResultadosBusqueda).MccMnc;
        Assert.Equal(("730", "01"), (entel.Mcc, entel.Mnc));

        await host.RunAsync(() => vm.SeleccionarMccMncCommand.Execute(vm.ResultadosBusqueda[0]));
        // Choosing the result clears the result list and leaves only pins of antennas with that
        // MCC/MNC id; an empty search brings them all back.
        Assert.Empty(vm.ResultadosBusqueda);
        await Pines(host, mapa, visibles.Where(a => a.MccMncId == entel.Id));

        await host.RunAsync(() => vm.Filtrar(""));
        await Pines(host, mapa, visibles);
    }

    [Fact]
    public async Task ConSistemaImperialLasDistanciasVanEnMillas()
    {
        using var host = Entorno.Iniciar(gps: Gps, introVista: true);
        var (_, vm, mapa) = await Mapa(host);
        await Pines(host, mapa, await Mover(host, mapa, -33.45, -70.66, 13));

        await host.RunAsync(() => { vm.PreferenciasCommand.Execute(null); });
        // The popup is hosted as the content of a ContentPage that becomes the current page.
        await host.Esperar(() => host.CurrentPage is ContentPage { Content: Popup });
        var popup = (Popup)((ContentPage)host.CurrentPage).Content;
        var preferencias = (PreferenciasPageViewModel)popup.BindingContext;
        await host.RunAsync(() =>
        {
            preferencias.SistemaDeMedida = Antenas.Forms.Models.SistemaDeMedida.Imperial;
            return preferencias.CerrarCommand.ExecuteAsync(null);
        });

        // Closing the popup saves Imperial as 1, and the pins are redrawn in miles.
        Assert.Equal(1, await host.RunAsync(() => Preferences.Get("SistemaDeMedida", 0)));
        await host.Esperar(() => mapa.Pins.Count > 0 && mapa.Pins.All(p => p.Callout.Subtitle.EndsWith(" mi")));
    }

    [Fact]
    public async Task SinUbicacionSeGuardaElCentroYElSiguienteInicioAbreAhi()
    {
        var dir = Entorno.NuevaCarpeta();
        File.WriteAllText(Path.Combine(dir, "preferences.json"), """{"":{"IntroShown":"True","ServiciosUbicacion":"False"}}""");
        using (var host = Entorno.Iniciar(dir, Gps))
        {
            var (_, vm, mapa) = await Mapa(host);
            // GPS is set, yet CentroGps stays null because the saved preferences turn location
            // services off.
            Assert.Null(vm.CentroGps);
            await Mover(host, mapa, -33.5, -70.6, 14);
            // This waits until the saved last position has latitude -33.5 within 1e-6; the second
            // host must then open centred there to six decimals.
            await host.Esperar(() => MainPageViewModel.UltimaUbicacion() is { } u && Math.Abs(u.lat + 33.5) < 1e-6);
        }

        using var segundo = Entorno.Iniciar(dir, Gps);
        var (_, _, mapa2) = await Mapa(segundo);
        var centro = await segundo.RunAsync(() => mapa2.Map.Navigator.Viewport.ToExtent().Centroid.ToLatLng());
        Assert.Equal(-33.5, centro.lat, 6);
        Assert.Equal(-70.6, centro.lng, 6);
    }

    [Fact]
    public async Task LaListaMuestraLasAntenasMasCercanasPrimero()
    {
        using var host = Entorno.Iniciar(gps: Gps, introVista: true);
        var vm = (ListaAntenasPageViewModel)(await MenuTests.Elegir(host, "ListaAntenasPage")).BindingContext;
        await host.Esperar(() => vm.Antenas.Count > 0);

        // The expected list comes straight from the client with country CL and origen 0. It must
        // be ascending and must match the page's titles, brands and formatted distances in order.
        var servidor = (await host.Servicio<IAntenasApiRestClient>().AntenasDistanciaAsync(-33.44, -70.65, pais: "CL", origen: 0)).Value;
        Assert.Equal(servidor.Select(a => a.Distancia), servidor.Select(a => a.Distancia).Order());
        Assert.Equal(servidor.Select(a => (a.Titulo, a.Brand, a.Distancia < 1000 ? $"{a.Distancia} m" : $"{a.Distancia / 1000D:F1} km")),
            vm.Antenas.Select(a => (a.Titulo, a.Marca, a.Distancia)));
    }

    [Fact]
    public async Task TextoDeDistanciaYAvisoDelLimiteDeCien()
    {
        using var host = Entorno.Iniciar(introVista: true);
        var (page, _, mapa) = await Mapa(host);
        Antena En(int metros) => new() { Location = new LatLng(-33.4, -70.6), Titulo = "t", Descripcion = "d", Distancia = metros };

        var textos = await host.RunAsync(() =>
        {
            // 999 m stays in metres and 1500 m gives 1.5 km; after SistemaDeMedida becomes 1, 3218
            // m shows as 2.0 mi.
            page.LlenarMapa([En(999), En(1500)]);
            var metrico = mapa.Pins.Select(p => p.Callout.Subtitle).ToList();
            Preferences.Set("SistemaDeMedida", 1);
            page.LlenarMapa([En(3218)]);
            return metrico.Append(mapa.Pins[0].Callout.Subtitle).ToList();
        });
        Assert.Equal(["d" + Environment.NewLine + "999 m", "d" + Environment.NewLine + $"{1.5:F1} km", "d" + Environment.NewLine + $"{2.0:F1} mi"], textos);

        var cien = Enumerable.Range(0, 100).Select(i => En(i)).ToList();
        int Toasts() => host.Lines.Count(l => l.StartsWith("Toast: "));
        var antes = Toasts();
        // The first fill of 100 antennas adds no toast line to the host output, and filling the
        // same 100 again adds exactly one.
        await host.RunAsync(() => page.LlenarMapa(cien));
        Assert.Equal(antes, Toasts());
        await host.RunAsync(() => page.LlenarMapa(cien));
        Assert.Equal(antes + 1, Toasts());
    }
}
