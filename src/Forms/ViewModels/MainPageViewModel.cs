/*
 * Backs the main map page. Initialize only initialises the data service and flags that
 * PostInitialize is due. PostInitialize runs once the page has appeared: it loads offline data,
 * starts a background refresh, may centre the map on the GPS position, geocodes the country,
 * checks ads and asks for a review. The country it finds scopes the operator search in Filtrar.
 * The chosen operator narrows the antennas LoadAntenasBbox fetches, and each change of it asks the
 * map to refresh through a message.
 */
using System.Collections.ObjectModel;
using System.Text.Json;
using Antenas.Forms.Extensions;
using Antenas.Forms.Interfaces;
using Antenas.Forms.Models;
using Antenas.Forms.Views;
using Antenas.Maui.ApiClient.Models;
using Antenas.Maui.Resources.Strings;
using CommunityToolkit.Maui.Core;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.AppCenter.Crashes;
using Prism.Navigation;
using Antena = Antenas.Forms.Models.Antena;

namespace Antenas.Forms.ViewModels;

public record ResultadoBusqueda(MccMnc MccMnc)
{
    /// <summary>
    /// Brand "X", Operator "Y", Mcc "730" and Mnc "01" give "X - Y (730 01)".
    /// </summary>
    public string Texto => $"{MccMnc.Brand} - {MccMnc.Operator} ({MccMnc.Mcc} {MccMnc.Mnc})";
}

public partial class MainPageViewModel : ObservableObject, IInitialize
{
    private readonly IDataService _dataService;
    private readonly IAntenasApiRestClient _client;
    private readonly ILocationService _locationService;
    private readonly IReviewService _reviewService;
    private readonly IPopupService _popupService;
    /// <summary>
    /// Set by PostInitialize from geocoding. If that step fails it stays null, and Filtrar then
    /// finds nothing.
    /// </summary>
    private Pais? _pais;
    /// <summary>
    /// The operator chosen from the search; null means the map shows all operators.
    /// </summary>
    private MccMnc? _filtro;

    public IAdsService AdsService { get; }

    public string Title => AppResources.AppTitle;

    [ObservableProperty]
    private string? textoBusqueda;

    [ObservableProperty]
    private ObservableCollection<ResultadoBusqueda> resultadosBusqueda = new();

    /// <summary>
    /// Set by Initialize; this class never clears it.
    /// </summary>
    public bool ToPostInitialize { get; set; }

    /// <summary>
    /// Set at the end of PostInitialize, even when steps inside it failed.
    /// </summary>
    public bool Inicializado { get; private set; }

    /// <summary>
    /// Null until PostInitialize gets a GPS position.
    /// </summary>
    public LatLng? CentroGps { get; private set; }

    public MainPageViewModel(IDataService dataService, IAntenasApiRestClient client, ILocationService locationService, IReviewService reviewService, IPopupService popupService, IAdsService adsService)
    {
        _dataService = dataService;
        _client = client;
        _locationService = locationService;
        _reviewService = reviewService;
        _popupService = popupService;
        AdsService = adsService;
    }

    public void Initialize(INavigationParameters parameters)
    {
        (_dataService as IInitialize)?.Initialize(parameters);
        ToPostInitialize = true;
    }

    /// <summary>
    /// Runs once the page has appeared: data, GPS position, country, ads and review prompt, then shows the search bar.
    /// </summary>
    public async Task PostInitialize(CancellationToken token)
    {
        // Taken before the try, so geocoding still has a point when GPS is off or gives nothing.
        var punto = UltimaUbicacion();
        try
        {
            await _dataService.InicializarOffline();
            // Not awaited, so PostInitialize carries on while the refresh runs; when it ends, a
            // message asks for the icons to refresh. An exception in it ends the task without
            // reaching the catch below.
            _ = Task.Run(async () =>
            {
                await _dataService.Refrescar();
                WeakReferenceMessenger.Default.Send(new RefrescarIconosMessage());
            });

            if (Preferences.Get("ServiciosUbicacion", true) && await _locationService.CheckPrerequisites())
            {
                WeakReferenceMessenger.Default.Send(new UpdateUIMessage());
                var ubicacion = await _locationService.ObtenerUbicacion();
                if (ubicacion is not null)
                {
                    // The GPS position becomes both CentroGps and the point that is geocoded.
                    CentroGps = punto = new LatLng(ubicacion.Latitude, ubicacion.Longitude);
                    WeakReferenceMessenger.Default.Send(new CentrarMapaMessage { Location = CentroGps, SetHome = true });
                    // The location object itself is sent as a message.
                    WeakReferenceMessenger.Default.Send(ubicacion);
                }
            }

            // A failure anywhere above skips this step and leaves _pais null.
            _pais = (await _client.GeocodeAsync(punto.lat, punto.lng, token)).Value;
        }
        catch (Exception e)
        {
            Crashes.TrackError(e);
        }

        // A separate try, so ads and the review prompt still run when data or location failed.
        try
        {
            await AdsService.CheckAdsVisible();
            await _reviewService.AskForReview();
        }
        catch (Exception e)
        {
            Crashes.TrackError(e);
        }

        // Reached whatever failed above, so the filter is always shown in the end.
        Inicializado = true;
        WeakReferenceMessenger.Default.Send(new MostrarFiltroMessage());
    }

    /// <summary>
    /// The last map centre saved while location services were off, else the default position.
    /// </summary>
    public static LatLng UltimaUbicacion()
    {
        try
        {
            // Missing or unparsable text lands in the catch below and yields the default position.
            return JsonSerializer.Deserialize(Preferences.Get("UltimaUbicacion", string.Empty), MainPageSourceGenerationContext.Default.LatLng)!;
        }
        catch (Exception)
        {
            return new LatLng(MainPage.DEFAULT_LAT, MainPage.DEFAULT_LNG);
        }
    }

    public async Task<IEnumerable<Antena>?> LoadAntenasBbox(LatLng center, LLRect rect, CancellationToken token)
    {
        // Passes the corners as longitude and latitude pairs, with the chosen operator's id when
        // there is one, or null for all operators.
        var antenas = await _client.AntenasCercanasAsync(rect.lng1, rect.lat1, rect.lng2, rect.lat2, mccMncId: _filtro?.Id, cancellationToken: token);

        // Select is lazy: the mapping and the GetMccMnc lookups run only when the caller
        // enumerates. Missing coordinates become 0, and an unknown operator leaves Mcc and Mnc
        // null.
        return antenas.Value.Select(a =>
        {
            var mccMnc = a.MccMncId is int id ? _dataService.GetMccMnc(id) : null;
            return new Antena
            {
                Location = new LatLng(a.Latitud ?? 0, a.Longitud ?? 0),
                Titulo = a.Titulo,
                Descripcion = a.Descripcion,
                Mcc = mccMnc?.Mcc,
                Mnc = mccMnc?.Mnc
            };
        });
    }

    /// <summary>
    /// Null when the operator is unknown or has no logo.
    /// </summary>
    public string? GetLogo(string mcc, string mnc) => _dataService.GetMccMnc(mcc, mnc)?.Logo;

    /// <summary>
    /// Empty text clears the results and the operator filter.
    /// </summary>
    [RelayCommand]
    public Task Filtrar(string texto)
    {
        if (string.IsNullOrWhiteSpace(texto))
        {
            // Replaces the bound collection with a new empty one instead of clearing it.
            ResultadosBusqueda = new();
            // The map refreshes only when a filter was actually set.
            if (_filtro is not null)
            {
                _filtro = null;
                WeakReferenceMessenger.Default.Send(new RefrescarMapaMessage());
            }
            return Task.CompletedTask;
        }

        // The search needs the country, so results stay empty until geocoding has succeeded.
        var encontrados = _pais is null ? null : _dataService.GetMccMncByBrand(_pais.CountryCode, texto);
        ResultadosBusqueda = new((encontrados ?? []).Select(m => new ResultadoBusqueda(m)));
        return Task.CompletedTask;
    }

    [RelayCommand]
    private void SeleccionarMccMnc(ResultadoBusqueda resultado)
    {
        // Choosing a result sets the filter, clears the result list and asks the map to reload.
        _filtro = resultado.MccMnc;
        ResultadosBusqueda = new();
        WeakReferenceMessenger.Default.Send(new RefrescarMapaMessage());
    }

    [RelayCommand]
    private async Task Preferencias()
    {
        // Waits until the popup closes, then refreshes the map so changed preferences take effect.
        await _popupService.ShowPopupAsync<PreferenciasPageViewModel>();
        WeakReferenceMessenger.Default.Send(new RefrescarMapaMessage());
    }
}
