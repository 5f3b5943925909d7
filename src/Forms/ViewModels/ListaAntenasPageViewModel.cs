/*
 * Builds the nearby-antenna list. On navigation a load starts without being awaited. The load
 * picks a point, asks the API for that point's country, chooses a data source from the country,
 * fetches the antennas and turns each into display text. Any failure goes to crash tracking and
 * leaves the previous list in place.
 */
using Antenas.Forms.Extensions;
using Antenas.Forms.Interfaces;
using Antenas.Model.Models;
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.AppCenter.Crashes;
using Prism.Navigation;

namespace Antenas.Forms.ViewModels;

public record AntenaCercana(string? Titulo, string? Descripcion, string? Marca, string Distancia);

public partial class ListaAntenasPageViewModel : ObservableObject, IInitialize
{
    private readonly IAntena _antenaService;
    private readonly IAntenasApiRestClient _client;
    private readonly ILocationService _locationService;

    [ObservableProperty]
    private List<AntenaCercana> antenas = [];

    public ListaAntenasPageViewModel(IAntena antenaService, IAntenasApiRestClient client, ILocationService locationService)
    {
        _antenaService = antenaService;
        _client = client;
        _locationService = locationService;
    }

    public void Initialize(INavigationParameters parameters)
    {
        // Not awaited; Cargar catches its own exceptions.
        _ = Cargar();
    }

    /// <summary>
    /// Nearest antennas to the GPS position (location services on) or to the last map centre, in the chosen units.
    /// </summary>
    public async Task Cargar()
    {
        try
        {
            var punto = MainPageViewModel.UltimaUbicacion();
            // The GPS position is used only when the preference (on by default) is set, the
            // prerequisites pass and a position comes back. Otherwise the saved map centre stays.
            if (Preferences.Get("ServiciosUbicacion", true) && await _locationService.CheckPrerequisites()
                && await _locationService.ObtenerUbicacion() is { } ubicacion)
            {
                punto = new LatLng(ubicacion.Latitude, ubicacion.Longitude);
            }

            var pais = (await _client.GeocodeAsync(punto.lat, punto.lng)).Value.CountryCode;
            // Maps the country code to a data source: "BR" gives Anatel, and any code not listed
            // gives OpenCellId.
            var origen = pais switch
            {
                "CL" => Origen.Chile,
                "US" => Origen.FCC,
                "BR" => Origen.Anatel,
                _ => Origen.OpenCellId
            };
            // With no preference saved, 0 is used, which ToTextoDistancia treats as metric.
            var sistema = Preferences.Get("SistemaDeMedida", 0);

            var lista = await _antenaService.ListarAntenasTest(pais, (int)origen, punto.lat, punto.lng);
            // Prefers the brand over the operator, and a missing distance counts as 0. For
            // example, 1500 in metric becomes "1.5 km", with the decimal separator of the current
            // culture.
            Antenas = lista.Select(a => new AntenaCercana(a.Titulo, a.Descripcion, a.Brand ?? a.Operator, (a.Distancia ?? 0).ToTextoDistancia(sistema))).ToList();
        }
        catch (Exception e)
        {
            Crashes.TrackError(e);
        }
    }
}
