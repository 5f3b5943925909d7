using System.Text.Json.Serialization;
using Mapsui;
using Mapsui.Projections;

namespace Antenas.Forms.Extensions;

public record LatLng(double lat, double lng)
{
    public bool IsNull() => lat == 0 && lng == 0;
}

public record LLRect(double lat1, double lng1, double lat2, double lng2);

public static class MapExtensions
{
    public static LatLng ToLatLng(this MPoint p)
    {
        var (lng, lat) = SphericalMercator.ToLonLat(p.X, p.Y);
        return new LatLng(lat, lng);
    }

    public static LLRect ToLLRect(this MRect r)
    {
        var (lng1, lat1) = SphericalMercator.ToLonLat(r.MinX, r.MinY);
        var (lng2, lat2) = SphericalMercator.ToLonLat(r.MaxX, r.MaxY);
        return new LLRect(lat1, lng1, lat2, lng2);
    }

    /// <summary>
    /// Distance text of the map's callouts and the antenna list: miles with one decimal for the imperial system, else metres below 1000 and kilometres above.
    /// </summary>
    public static string ToTextoDistancia(this int metros, int sistema) => sistema switch
    {
        1 => $"{(metros / 1609.344D):F1} mi",
        _ => metros < 1000 ? $"{metros} m" : $"{(metros / 1000D):F1} km"
    };
}

[JsonSerializable(typeof(LatLng))]
public partial class MainPageSourceGenerationContext : JsonSerializerContext
{
}
