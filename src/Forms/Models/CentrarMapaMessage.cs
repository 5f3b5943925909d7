using Antenas.Forms.Extensions;
using Mapsui;

namespace Antenas.Forms.Models
{
    /// <summary>
    /// JustHome only moves the location marker; SetHome also centres the map on Location.
    /// </summary>
    public record CentrarMapaMessage
    {
        public LatLng? Location { get; init; }
        public MRect? Bounds { get; init; }
        public int ZoomLevel { get; init; }
        public bool SetHome { get; init; }
        public bool JustHome { get; init; }
    }
}
