// Stands in for the Antenas web API (not reachable here): the routes the app's client calls, JSON named as its models read it.
using System.Text.Json.Serialization;

namespace AntenasApi;

public static class AntenasApiServer
{
    public static WebApplication Build(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);
        builder.Services.ConfigureHttpJsonOptions(o => o.SerializerOptions.DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull);
        var app = builder.Build();
        var api = app.MapGroup("/api/antenas");
        api.MapGet("/antenasCercanas", (double? lng1, double? lat1, double? lng2, double? lat2, string? countryCode, int? mccMncId, int? origen, string? mcc, string? mnc) =>
            Filtrar(countryCode, mccMncId, origen, mcc, mnc).Where(a => Entre(a.Latitud, lat1, lat2) && Entre(a.Longitud, lng1, lng2)).Take(100));
        api.MapGet("/antenasDistancia", (double lat, double lng, int? distancia, int? skip, string? pais, int? origen) =>
            Filtrar(pais, null, origen).Select(a => a with { Distancia = Metros(lat, lng, a.Latitud, a.Longitud), Brand = Mm(a).Brand, Operator = Mm(a).Operator })
                .Where(a => distancia == null || a.Distancia <= distancia).OrderBy(a => a.Distancia).Skip(skip ?? 0));
        api.MapGet("/listaAntenas", (string? countryCode, int? mccMncId, int? origen, int? area, long? cell) =>
            Filtrar(countryCode, mccMncId, origen, area: area, cell: cell));
        api.MapGet("/paises", () => AntenasData.Paises);
        api.MapGet("/mccmnc", (string? countryCode) => AntenasData.MccMncs.Where(m => string.IsNullOrEmpty(countryCode) || m.CountryCode == countryCode));
        api.MapGet("/geocode", (double latitude, double longitude) =>
            AntenasData.Paises.FirstOrDefault(p => latitude >= p.MinLat && latitude <= p.MaxLat && longitude >= p.MinLng && longitude <= p.MaxLng) is { } pais
                ? Results.Ok(pais) : Results.NotFound());
        app.MapGet("/Images/Logos/{file}", (string file) =>
            AntenasData.MccMncs.Any(m => m.Logo == file) ? Results.File(AntenasData.LogoPng, "image/png") : Results.NotFound());
        return app;
    }

    static MccMnc Mm(Antena a) => AntenasData.MccMncs.First(m => m.Id == a.MccMncId);

    static IEnumerable<Antena> Filtrar(string? countryCode, int? mccMncId, int? origen, string? mcc = null, string? mnc = null, int? area = null, long? cell = null) =>
        AntenasData.Antenas.Where(a => (string.IsNullOrEmpty(countryCode) || Mm(a).CountryCode == countryCode) && (mccMncId == null || a.MccMncId == mccMncId)
            && (origen == null || a.Origen == origen) && (string.IsNullOrEmpty(mcc) || Mm(a).Mcc == mcc) && (string.IsNullOrEmpty(mnc) || Mm(a).Mnc == mnc)
            && (area == null || a.Area == area) && (cell == null || a.Cell == cell));

    static bool Entre(double v, double? a, double? b) => a == null || b == null || (v >= Math.Min(a.Value, b.Value) && v <= Math.Max(a.Value, b.Value));

    // Haversine distance in whole metres.
    static int Metros(double lat1, double lng1, double lat2, double lng2)
    {
        static double Rad(double g) => g * Math.PI / 180;
        var h = Math.Pow(Math.Sin(Rad(lat2 - lat1) / 2), 2) + Math.Cos(Rad(lat1)) * Math.Cos(Rad(lat2)) * Math.Pow(Math.Sin(Rad(lng2 - lng1) / 2), 2);
        return (int)Math.Round(2 * 6371000 * Math.Asin(Math.Sqrt(h)));
    }
}
