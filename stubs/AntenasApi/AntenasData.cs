// Stands in for the Antenas web API's data (not reachable here): a small data set of its own.
using System.Text.Json.Serialization;

namespace AntenasApi;

public record Pais(string CountryCode, string CountryName, double Latitude, double Longitude,
    [property: JsonIgnore] double MinLat, [property: JsonIgnore] double MaxLat, [property: JsonIgnore] double MinLng, [property: JsonIgnore] double MaxLng);

public record MccMnc(int Id, int Type, string CountryName, string CountryCode, string Mcc, string Mnc, string Brand, string Operator, string Status, string Bands, string Notes, string Logo);

public record Antena(int Id, int Origen, double Latitud, double Longitud, string Titulo, string Descripcion, int MccMncId, int Area, long Cell,
    int? Distancia = null, string? Brand = null, string? Operator = null);

public static class AntenasData
{
    // Checked in this order by geocode: the first box that holds the point wins.
    public static readonly Pais[] Paises =
    [
        new("CL", "Chile", -35.6751, -71.543, -56.0, -17.5, -76.0, -66.4),
        new("AR", "Argentina", -38.4161, -63.6167, -55.1, -21.8, -73.6, -53.6),
        new("BR", "Brasil", -14.235, -51.9253, -33.8, 5.3, -74.0, -34.8),
        new("US", "Estados Unidos", 37.0902, -95.7129, 24.5, 49.4, -125.0, -66.9),
    ];

    static MccMnc M(string cc, string pais, string mcc, string mnc, string brand, string op, string bands, string notes = "") =>
        new(int.Parse(mcc) * 1000 + int.Parse(mnc), 0, pais, cc, mcc, mnc, brand, op, "Operational", bands, notes, brand.ToLowerInvariant() + ".png");

    public static readonly MccMnc[] MccMncs =
    [
        M("CL", "Chile", "730", "01", "Entel", "Entel PCS Telecomunicaciones S.A.", "GSM 1900 / UMTS 1900 / LTE 700 / LTE 2600"),
        M("CL", "Chile", "730", "02", "Movistar", "Telefónica Móviles Chile S.A.", "GSM 850 / GSM 1900 / UMTS 850 / LTE 700 / LTE 2600"),
        M("CL", "Chile", "730", "03", "Claro", "Claro Chile S.A.", "GSM 1900 / UMTS 850 / LTE 700 / LTE 2600"),
        M("CL", "Chile", "730", "09", "WOM", "WOM S.A.", "UMTS 1700 / LTE 1700 / LTE 2600", "Antes Nextel"),
        M("AR", "Argentina", "722", "07", "Movistar", "Telefónica Móviles Argentina S.A.", "GSM 1900 / UMTS 850 / LTE 700 / LTE 1700"),
        M("AR", "Argentina", "722", "310", "Claro", "AMX Argentina S.A.", "GSM 1900 / UMTS 850 / LTE 700 / LTE 1700"),
        M("AR", "Argentina", "722", "34", "Personal", "Telecom Personal S.A.", "GSM 850 / UMTS 850 / LTE 700 / LTE 1700"),
    ];

    // 150 antennas around Santiago (origen 0, Chile) and 9 in Buenos Aires (origen 1), from a fixed seed.
    public static readonly Antena[] Antenas = Generar(new Random(730));

    static Antena[] Generar(Random r)
    {
        var cl = MccMncs.Where(m => m.CountryCode == "CL").ToArray();
        var ar = MccMncs.Where(m => m.CountryCode == "AR").ToArray();
        Antena A(int id, int origen, double lat, double lng, double span, MccMnc m, string ciudad) =>
            new(id, origen, Math.Round(lat - r.NextDouble() * span, 6), Math.Round(lng - r.NextDouble() * span, 6),
                $"{m.Brand} {ciudad} {id}", $"Estación base {m.Brand} en {ciudad}", m.Id, 1000 + id / 20, 20_000_000L + id * 11);
        return [.. Enumerable.Range(1, 150).Select(i => A(i, 0, -33.35, -70.55, 0.2, cl[i % cl.Length], "Santiago")),
                .. Enumerable.Range(151, 9).Select(i => A(i, 1, -34.55, -58.35, 0.1, ar[i % ar.Length], "Buenos Aires"))];
    }

    // A 64x64 plain white PNG, served for every known logo file.
    public static readonly byte[] LogoPng = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAEAAAABACAIAAAAlC+aJAAAAS0lEQVR42u3PMQ0AAAwDoPo33UrYvQQckD4XAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAYHLAMpT0sIcNbcEAAAAAElFTkSuQmCC");
}
