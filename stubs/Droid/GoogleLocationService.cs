// Stand-in for the Android location service (Google Play services' fused location), which needs a device:
// the fix comes from the environment variable ANTENAS_GPS="lat,lng"; without it there is none.
using System.Globalization;
using Antenas.Forms.Interfaces;
using Microsoft.Maui.Devices.Sensors;

namespace Antenas.Forms.Droid.Services;

public class GoogleLocationService : ILocationService
{
    public Task<Location> ObtenerUbicacion()
    {
        var partes = Environment.GetEnvironmentVariable("ANTENAS_GPS")?.Split(',');
        if (partes is not { Length: 2 }
            || !double.TryParse(partes[0], NumberStyles.Float, CultureInfo.InvariantCulture, out var lat)
            || !double.TryParse(partes[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var lng))
        {
            return Task.FromResult<Location>(null);
        }
        return Task.FromResult(new Location(lat, lng));
    }

    public async Task<bool> CheckPrerequisites() => await ObtenerUbicacion() is not null;
}
