// Stand-in for Mapsui (not served here): the map model, navigator and projection this app calls; nothing is rendered.
using System.ComponentModel;
using Mapsui.Layers;
using Mapsui.Widgets;

namespace Mapsui
{
    public record MPoint(double X, double Y);

    public record MRect(double MinX, double MinY, double MaxX, double MaxY)
    {
        public double Width => MaxX - MinX;
        public double Height => MaxY - MinY;
        public MPoint Centroid => new((MinX + MaxX) / 2, (MinY + MaxY) / 2);
    }

    public record Viewport(double CenterX, double CenterY, double Resolution, double Width, double Height);

    public class Navigator
    {
        const double R0 = 78271.51696401954;
        public IReadOnlyList<double> Resolutions { get; } = Enumerable.Range(0, 25).Select(z => R0 / Math.Pow(2, z)).ToArray();
        public Viewport Viewport { get; private set; } = new(0, 0, R0, 0, 0);
        public event PropertyChangedEventHandler? ViewportChanged;

        public void CenterOnAndZoomTo(MPoint center, double resolution) =>
            Set(Viewport with { CenterX = center.X, CenterY = center.Y, Resolution = resolution });

        public void ZoomToBox(MRect box) =>
            CenterOnAndZoomTo(box.Centroid, Math.Max(box.Width / Viewport.Width, box.Height / Viewport.Height));

        internal void SetSize(double width, double height) => Viewport = Viewport with { Width = width, Height = height };

        internal void Set(Viewport v)
        {
            Viewport = v;
            ViewportChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Viewport)));
        }
    }

    public class Map
    {
        public string? CRS { get; set; }
        public List<Layer> Layers { get; } = new();
        public List<IWidget> Widgets { get; } = new();
        public Navigator Navigator { get; } = new();
        public Action<Navigator>? Home { get; set; }
    }

    public interface IFeature
    {
        object? this[string key] { get; set; }
    }

    public class MapInfo
    {
        public IFeature? Feature { get; init; }
    }

    public class MapInfoEventArgs : EventArgs
    {
        public MapInfo MapInfo { get; init; } = new();
        public bool Handled { get; set; }
    }
}

namespace Mapsui.Extensions
{
    public static class ViewportExtensions
    {
        public static MRect ToExtent(this Viewport v)
        {
            double w = v.Width * v.Resolution / 2, h = v.Height * v.Resolution / 2;
            return new(v.CenterX - w, v.CenterY - h, v.CenterX + w, v.CenterY + h);
        }
    }
}

namespace Mapsui.Projections
{
    public static class SphericalMercator
    {
        const double R = 6378137, D = Math.PI / 180, K = R * D;

        public static (double x, double y) FromLonLat(double lon, double lat) =>
            (lon * K, R * Math.Log(Math.Tan(Math.PI / 4 + lat * D / 2)));

        public static (double lon, double lat) ToLonLat(double x, double y) =>
            (x / K, (2 * Math.Atan(Math.Exp(y / R)) - Math.PI / 2) / D);
    }
}

namespace Mapsui.Providers
{
    /// <summary>
    /// Holds no features, unlike Mapsui's provider, which serves the features it is given.
    /// </summary>
    public class MemoryProvider { }
}

namespace Mapsui.Layers
{
    public class Layer
    {
        public Providers.MemoryProvider? DataSource { get; set; }
        public bool IsMapInfoLayer { get; set; }
    }
}

namespace Mapsui.Tiling
{
    public static class OpenStreetMap
    {
        /// <summary>
        /// Returns an empty layer that loads no tiles, unlike Mapsui's, which fetches OpenStreetMap
        /// tiles.
        /// </summary>
        public static Layer CreateTileLayer() => new();
    }
}

namespace Mapsui.Widgets
{
    /// <summary>
    /// Widgets here only carry settings; nothing draws them.
    /// </summary>
    public interface IWidget { }
    public enum Alignment { Center }
    public enum HorizontalAlignment { Center }
    public enum VerticalAlignment { Bottom }
}

namespace Mapsui.Widgets.ScaleBar
{
    public class ScaleBarWidget : IWidget
    {
        /// <summary>
        /// The map is ignored and no scale bar is drawn.
        /// </summary>
        public ScaleBarWidget(Map map) { }
        public Alignment TextAlignment { get; set; }
        public HorizontalAlignment HorizontalAlignment { get; set; }
        public VerticalAlignment VerticalAlignment { get; set; }
    }
}

namespace Mapsui.Widgets.Zoom
{
    public class ZoomInOutWidget : IWidget
    {
        public double MarginX { get; set; }
        public double MarginY { get; set; }
    }
}
