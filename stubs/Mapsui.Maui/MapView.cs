// Stand-in for Mapsui.UI.Maui (not served here): the map view, pins and callouts this app calls; nothing is drawn.
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using Mapsui.Styles;
using Mapsui.Utilities;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace Mapsui.UI.Maui
{
    public class MapView : ContentView
    {
        Page? _page;
        public Map Map { get; set; } = new();
        public MyLocationLayer MyLocationLayer { get; } = new();
        public IList<Pin> Pins { get; } = new ObservableRangeCollection<Pin>();
        /// <summary>
        /// These events are never raised in this stub, since nothing is drawn or tapped; Mapsui
        /// raises them when the map or a pin is tapped.
        /// </summary>
        public event EventHandler<MapInfoEventArgs>? Info;
        public event EventHandler<PinClickedEventArgs>? PinClicked;
        public bool IsZoomButtonVisible { get; set; } = true;
        public Thickness ButtonMargin { get; set; }
        public bool MyLocationEnabled { get; set; }
        public bool IsMyLocationButtonVisible { get; set; }
        public bool UniqueCallout { get; set; }

        protected override void OnParentSet()
        {
            base.OnParentSet();
            Find(this);
        }

        // Climbs to the page; if the tree is not yet under one, waits for the topmost ancestor to be parented.
        void Find(Element e)
        {
            while (e is not Page && e.Parent is { } p) e = p;
            if (e is Page page)
            {
                if (_page is null) (_page = page).Appearing += FirstAppearing;
            }
            else if (e != this) e.ParentChanged += Up;
        }

        void Up(object? s, EventArgs _)
        {
            ((Element)s!).ParentChanged -= Up;
            Find((Element)s!);
        }

        // As Mapsui's first render: a phone-sized viewport, then Home, then ViewportChanged.
        void FirstAppearing(object? s, EventArgs _)
        {
            _page!.Appearing -= FirstAppearing;
            var n = Map.Navigator;
            // Uses a fixed 400 by 800 viewport, where Mapsui uses the view's real size.
            n.SetSize(400, 800);
            if (Map.Home is { } home) home(n);
            else n.Set(n.Viewport);
        }
    }

    public class MyLocationLayer
    {
        public Position MyLocation { get; private set; }
        /// <summary>
        /// Only stores the position: animated is ignored and no marker is drawn, while Mapsui's
        /// layer draws the location and can animate the move.
        /// </summary>
        public void UpdateMyLocation(Position newLocation, bool animated) => MyLocation = newLocation;
    }

    public readonly record struct Position(double Latitude, double Longitude);

    public enum PinType { Icon }

    public class Pin(MapView mapView)
    {
        public PinType Type { get; set; }
        public string Label { get; set; } = "";
        public Position Position { get; set; }
        public byte[]? Icon { get; set; }
        public string? Address { get; set; }
        public float Scale { get; set; } = 1;
        public Point Anchor { get; set; }
        public Callout Callout { get; } = new();

        public void ShowCallout()
        {
            if (mapView.UniqueCallout)
                foreach (var p in mapView.Pins) p.Callout.IsVisible = false;
            Callout.IsVisible = true;
        }
    }

    public class Callout
    {
        public string Title { get; set; } = "";
        public string Subtitle { get; set; } = "";
        public CalloutType Type { get; set; }
        public Point Anchor { get; set; }
        public bool IsVisible { get; internal set; }
    }

    public class PinClickedEventArgs(Pin pin) : EventArgs
    {
        public Pin Pin { get; } = pin;
        public bool Handled { get; set; }
    }
}

namespace Mapsui.Styles
{
    public enum CalloutType { Detail }
}

namespace Mapsui.Utilities
{
    public class ObservableRangeCollection<T> : ObservableCollection<T>
    {
        public void AddRange(IEnumerable<T> items)
        {
            foreach (var i in items) Items.Add(i);
            OnPropertyChanged(new PropertyChangedEventArgs("Count"));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }
}
