/*
 * Shows a map page that loads antenna sites for the visible area and draws them as pins with
 * per-operator icons. Viewport changes are throttled to half a second, and each new change cancels
 * the token handed to the one before. RefrescarAntenas then fetches through the view model, adds
 * distances when a GPS centre is known, and hands the list to LlenarMapa on the main thread. Pin
 * icons are PNG bytes composed once per (mcc, mnc) pair by GetPin and cached in pins. Loading
 * waits on iconosCargados, which CargarIconoAntena sets from OnAppearing; the messenger handlers
 * registered there stay active until OnDisappearing.
 */
using Antenas.Forms.Controls;
using Antenas.Forms.Extensions;
using Antenas.Forms.Models;
using Antenas.Forms.ViewModels;
using Antenas.Maui.Resources.Strings;
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Mvvm.Messaging;
using Mapsui;
using Mapsui.Extensions;
using Mapsui.Layers;
using Mapsui.Projections;
using Mapsui.Providers;
using Mapsui.Styles;
using Mapsui.Tiling;
using Mapsui.UI.Maui;
using Mapsui.Utilities;
using Microsoft.Maui.Devices.Sensors;
using Microsoft.Maui.Storage;
using SkiaSharp;
using System.ComponentModel;
using System.Reactive;
using System.Reactive.Linq;
using System.Text.Json;

namespace Antenas.Forms.Views
{
    public partial class MainPage
    {
        private Layer layerAntenas;
        private MemoryProvider providerAntenas;
        /// <summary>
        /// Held by LlenarMapa while it rebuilds mapPins and swaps them into Mapa.Pins.
        /// </summary>
        readonly Mutex _mutex = new();
        MainPageViewModel _vm;
        public const double DEFAULT_LAT = -33.444615;
        public const double DEFAULT_LNG = -70.653523;
        /// <summary>
        /// Centre of the last viewport that was processed; ProcesarMapCenterChanged skips the
        /// reload when the new centre equals it exactly, unless forced.
        /// </summary>
        private LatLng _lastLatLng = new(DEFAULT_LAT, DEFAULT_LNG);
        private List<Pin> mapPins = new List<Pin>();
        /// <summary>
        /// False after the first batch of exactly 100 antennas, so the warning toast only appears
        /// from the second such batch on.
        /// </summary>
        private bool _firstShot = true;
        CancellationTokenSource cancel;
        AdControlView ad;
        /// <summary>
        /// Static, so it is shared by every MainPage instance: once one page has loaded ads, later
        /// pages add their ad control at once, without the two-second delay.
        /// </summary>
        public static bool AdsInitialized;
        private IObservable<EventPattern<PropertyChangedEventArgs>> idleobs;
        private IObservable<EventPattern<TextChangedEventArgs>> searchobs;

        public MainPage()
        {
            InitializeComponent();
            // Gives the location layer an initial position before any GPS fix or saved location is
            // known.
            Mapa.MyLocationLayer.UpdateMyLocation(new Position(), false);
            Mapa.Map = CreateMap();
            Mapa.IsZoomButtonVisible = false;
            Mapa.ButtonMargin = new Thickness(5, 50, 5, 5);
            // Info covers map features, PinClicked covers pins; both open the pin callout.
            Mapa.Info += Mapa_Info;
            Mapa.PinClicked += Mapa_PinClicked;
            idleobs = Observable.FromEventPattern<PropertyChangedEventArgs>(Mapa.Map!.Navigator, nameof(Navigator.ViewportChanged));
            var throttled = Observable.Throttle(idleobs, TimeSpan.FromSeconds(0.5));
            // Scan keeps one CancellationTokenSource per throttled event and cancels the previous
            // one, so a refresh still running for an older viewport sees its token cancelled when
            // a newer viewport arrives.
            var scan = Observable.Scan(throttled, new { cts = new CancellationTokenSource(), args = (EventPattern<PropertyChangedEventArgs>?)default }, (previous, newObj) =>
            {
                previous.cts.Cancel();
                return new
                {
                    cts = new CancellationTokenSource(),
                    args = newObj
                };
            });
            // Only the newest token is passed on; the seed's source is cancelled on the first
            // event and never used for a refresh.
            scan.Subscribe(async e => await RefrescarAntenas(e.cts.Token));

            searchobs = Observable.FromEventPattern<TextChangedEventArgs>(searchBar, nameof(searchBar.TextChanged));
            var throttledSearch = Observable.Throttle(searchobs, TimeSpan.FromSeconds(0.5));
            // Text is read from the search bar when the throttle fires, so only the value after
            // half a second without typing is filtered.
            throttledSearch.Subscribe(async e =>
            {
                // _vm is assigned in OnAppearing; earlier keystrokes are dropped.
                if (_vm is null)
                {
                    return;
                }

                var txt = searchBar.Text;
                await _vm.Filtrar(txt!);
            });

            LatLng loc = null;
            // A missing, empty or unreadable saved location falls back to the default coordinates
            // below.
            if (Preferences.ContainsKey("UltimaUbicacion"))
            {
                try
                {
                    loc = JsonSerializer.Deserialize(Preferences.Get("UltimaUbicacion", string.Empty), MainPageSourceGenerationContext.Default.LatLng);
                }
                catch (Exception) { }
            }

            if (loc is null)
            {
                loc = new(DEFAULT_LAT, DEFAULT_LNG);
            }

            // Map coordinates are spherical Mercator (EPSG:3857), so lon/lat is projected before
            // use as the home point.
            var (x, y) = SphericalMercator.FromLonLat(loc.lng, loc.lat);
            var sphericalMercatorCoordinate = new MPoint(x, y);
            // Home centres on the location at the resolution with index 16 in the navigator's
            // table.
            Mapa.Map.Home = n => n.CenterOnAndZoomTo(sphericalMercatorCoordinate, Mapa.Map.Navigator.Resolutions[16]);
        }

        private async Task RefrescarAntenas(CancellationToken token, bool force = false)
        {
            // Pins cannot be drawn before the base icon and clip path exist, so refreshes before
            // CargarIconoAntena completes are ignored.
            if (!iconosCargados)
            {
                return;
            }

            IList<Antena>? antenas = null;
            try
            {
                // Any exception from loading leaves antenas null, so the map keeps its current
                // pins.
                antenas = await ProcesarMapCenterChanged(token, force);
            }
            catch (Exception) { }

            if (antenas is not null)
            {
                MainThread.BeginInvokeOnMainThread(() => LlenarMapa(antenas));
                // Kept so RefrescarIconosMessage can redraw the same set after the icon cache is
                // cleared.
                _lastAntenas = antenas;
            }
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();

            // The search throttle and ProcesarMapCenterChanged both depend on this assignment.
            _vm = (MainPageViewModel)BindingContext;

            await CargarIconoAntena();

            // OnDisappearing unregisters everything, so these registrations are made again on each
            // appearance.
            WeakReferenceMessenger.Default.Register<UpdateUIMessage>(this, (r, m) => MainThread.BeginInvokeOnMainThread(() => UpdateUI()));

            WeakReferenceMessenger.Default.Register<CentrarMapaMessage>(this, (r, msg) => CentrarMapa(msg));

            // force bypasses the unchanged-centre check, and a fresh token is used so no viewport
            // event cancels it.
            WeakReferenceMessenger.Default.Register<RefrescarMapaMessage>(this, async (r, m) => await RefrescarAntenas(new CancellationTokenSource().Token, true));

            WeakReferenceMessenger.Default.Register<RefrescarIconosMessage>(this, (r, m) =>
            {
                // Clearing the cache makes GetPin rebuild every icon on the next LlenarMapa.
                lock (pins)
                {
                    pins.Clear();
                }

                if (_lastAntenas is not null)
                {
                    MainThread.InvokeOnMainThreadAsync(() => LlenarMapa(_lastAntenas));
                }
            });

            WeakReferenceMessenger.Default.Register<MostrarFiltroMessage>(this, async (r, m) =>
            {
                await MainThread.InvokeOnMainThreadAsync(async () =>
                {
                    // Only a hidden bar is animated: it is moved up by its own height instantly,
                    // enabled, then slid back into place over 1.5 seconds.
                    if (searchBar?.InputTransparent ?? false)
                    {
                        await searchBar.TranslateTo(0, -searchBar.Height, 0);
                        searchBar.InputTransparent = false;
                        searchBar.Opacity = 1;
                        await searchBar.TranslateTo(0, 0, 1500, Easing.SinInOut);
                    }
                });
            });

            WeakReferenceMessenger.Default.Register<Location>(this, (r, loc) => MainThread.InvokeOnMainThreadAsync(() =>
            {
                var pos = new Position(loc.Latitude, loc.Longitude);
                Mapa.MyLocationLayer.UpdateMyLocation(pos, false);
            }));

            // ad is per instance; a page that already has its ad control does not add another.
            if (ad is null)
            {
                if (!AdsInitialized)
                {
                    cancel = new CancellationTokenSource();
                    _ = Task.Run(async () =>
                                            {
                                                await Task.Delay(2000, cancel.Token);
                                                await MainThread.InvokeOnMainThreadAsync(LoadAds);
                                            });
                }
                else
                {
                    LoadAds();
                }
            }

            // The flag is cleared before the background call so PostInitialize is started only
            // once.
            if (_vm.ToPostInitialize)
            {
                _vm.ToPostInitialize = false;
                _ = Task.Run(() => _vm.PostInitialize(default!));
            }

            if (_vm.Inicializado)
            {
                searchBar.Opacity = 1;
                searchBar.InputTransparent = false;
            }
        }

        protected override void OnDisappearing()
        {
            // Removes every message handler registered in OnAppearing for this page.
            WeakReferenceMessenger.Default.UnregisterAll(this);
            base.OnDisappearing();
        }

        private void LoadAds()
        {
            ad = new AdControlView();
            Grid.SetRow(ad, 2);
            // Visibility follows AdsService.AdsVisible on the binding context.
            ad.SetBinding(IsVisibleProperty, "AdsService.AdsVisible");
            Container.Children.Add(ad);
            ad.Margin = new Thickness(0, 0, 0, 5);
            AdsInitialized = true;
        }
        private void UpdateUI()
        {
            Mapa.MyLocationEnabled = true;
            Mapa.IsMyLocationButtonVisible = true;
        }

        public void CentrarMapa(CentrarMapaMessage args)
        {
            MainThread.BeginInvokeOnMainThread(() =>
            {
                // JustHome only moves the location marker and leaves the viewport alone; SetHome
                // moves the marker and then also centres.
                if (args.JustHome)
                {
                    Mapa.MyLocationLayer.UpdateMyLocation(new Position(args!.Location.lat, args.Location.lng), false);
                    return;
                }

                if (args.SetHome)
                {
                    var pos = new Position(args!.Location.lat, args.Location.lng);
                    Mapa.MyLocationLayer.UpdateMyLocation(pos, false);
                }

                if (args.Location is not null && !args.Location.IsNull())
                {
                    var (x, y) = SphericalMercator.FromLonLat(args.Location.lng, args.Location.lat);
                    var sphericalMercatorCoordinate = new MPoint(x, y);
                    // A positive ZoomLevel is an index into the navigator's resolutions; zero or
                    // less uses index 16.
                    var zoom = args.ZoomLevel > 0 ? Mapa.Map.Navigator.Resolutions[args.ZoomLevel] : Mapa.Map.Navigator.Resolutions[16];
                    Mapa.Map.Navigator.CenterOnAndZoomTo(sphericalMercatorCoordinate, zoom);
                }
                else if (args.Bounds is not null)
                {
                    Mapa.Map.Navigator.ZoomToBox(args.Bounds);
                }
            });
        }

        private void Mapa_Info(object sender, MapInfoEventArgs e)
        {
            if (e.MapInfo.Feature is IFeature)
            {
                // Only features carrying a "pin" entry open a callout; others are left unhandled
                // for the control.
                if (e.MapInfo.Feature?["pin"] is Pin pin)
                {
                    pin.ShowCallout();
                    e.Handled = true;
                }
            }
        }

        public Map CreateMap()
        {
            var map = new Map { CRS = "EPSG:3857" };
            map.Layers.Add(OpenStreetMap.CreateTileLayer());
            map.Widgets.Add(new Mapsui.Widgets.ScaleBar.ScaleBarWidget(map)
            {
                TextAlignment = Mapsui.Widgets.Alignment.Center,
                HorizontalAlignment = Mapsui.Widgets.HorizontalAlignment.Center,
                VerticalAlignment = Mapsui.Widgets.VerticalAlignment.Bottom
            });
            map.Widgets.Add(new Mapsui.Widgets.Zoom.ZoomInOutWidget() { MarginX = 20, MarginY = 40 });


            providerAntenas = new MemoryProvider();
            // IsMapInfoLayer makes features in this layer reach the Info event.
            this.layerAntenas = new Layer { DataSource = providerAntenas, IsMapInfoLayer = true };
            map.Layers.Add(layerAntenas);
            return map;
        }

        private const float iconoAntenaWidth = 128;
        private const float iconoAntenaHeight = 128;
        private SKBitmap iconoAntena;
        private SKImageInfo logoInfo;
        private SKPath logoPath;
        private const float logoScale = 0.6f;
        private Dictionary<(string mcc, string mnc), byte[]> pins = new();
        private Dictionary<string, SKBitmap> logos = new();

        public async Task CargarIconoAntena()
        {
            using var s = await FileSystem.OpenAppPackageFileAsync("antena_xx.png");

            iconoAntena = SKBitmap.Decode(s);
            logoInfo = new SKImageInfo((int)iconoAntenaWidth, (int)iconoAntenaHeight)
            {
                AlphaType = SKAlphaType.Premul
            };
            logoPath = new SKPath();
            // Circle centred at (64, 64) with radius 64 * 0.6 - 1 = 37.4, just inside the 76-pixel
            // logo square drawn by GetPin.
            logoPath.AddCircle(iconoAntenaWidth / 2, iconoAntenaHeight / 2, (iconoAntenaWidth / 2) * logoScale - 1);
            // Set last, so RefrescarAntenas only proceeds once the bitmap, image info and path are
            // all assigned.
            iconosCargados = true;
        }

        private bool iconosCargados = false;

        private IList<Antena>? _lastAntenas;

        private async Task<IList<Antena>?> ProcesarMapCenterChanged(CancellationToken token, bool force = false)
        {
            // The page may not be laid out yet, or not yet appeared, so null means nothing to
            // draw.
            if (Mapa.Map?.Navigator?.Viewport is null || _vm is null) { return null; }

            var center = Mapa.Map.Navigator.Viewport.ToExtent().Centroid.ToLatLng();

            // Exact equality is compared, so any pan, however small, triggers a reload.
            if (!force && center.lat == _lastLatLng.lat && center.lng == _lastLatLng.lng)
            {
                return null;
            }

            _lastLatLng = center;

            // The centre is saved as UltimaUbicacion only when ServiciosUbicacion is off (it
            // defaults to on).
            if (!Preferences.Get("ServiciosUbicacion", true))
            {
                Preferences.Set("UltimaUbicacion", JsonSerializer.Serialize(center, MainPageSourceGenerationContext.Default.LatLng));
            }

            var rect = Mapa.Map.Navigator.Viewport.ToExtent().ToLLRect();

            List<Antena>? antenas = (await _vm.LoadAntenasBbox(center, rect, token))?.ToList();

            // A cancelled token means a newer viewport has superseded this one, so its results are
            // dropped.
            if(antenas is null || token.IsCancellationRequested)
            {
                return null;
            }

            if (_vm.CentroGps != null)
            {
                foreach (var a in antenas)
                {
                    // Kilometres are turned into whole metres by truncation, e.g. 1.2345 km
                    // becomes 1234.
                    var d = Location.CalculateDistance(_vm.CentroGps.lat, _vm.CentroGps.lng, a.Location.lat, a.Location.lng, DistanceUnits.Kilometers);
                    a.Distancia = (int)(d * 1000);
                }
            }
            return antenas;
        }

        public void LlenarMapa(IList<Antena> antenas)
        {
            _mutex.WaitOne();
            int sistema = Preferences.Get("SistemaDeMedida", 0);
            // Zoom is log2 of a fixed resolution over the current one; a resolution 2^16 times
            // smaller gives 16, which selects a scale of 0.75.
            float zoom = (float)Math.Log(78271.51696401954 / Mapa.Map.Navigator.Viewport.Resolution, 2);
            mapPins.Clear();
            byte[] logo;
            int count = 0;

            foreach (var a in antenas)
            {
                count++;
                // Icons are cached per operator pair, so many antennas of one operator share one
                // PNG byte array.
                logo = GetPin(a.Mcc, a.Mnc);
                // Cases are checked top down, so 15.5 falls to >= 15 and uses logoScale (0.6);
                // below 14 the pins shrink to 0.2.
                float scale = zoom switch
                {
                    >= 17 => 0.9f,
                    >= 16 => 0.75f,
                    >= 15 => logoScale,
                    >= 14 => 0.4f,
                    _ => 0.2f
                };

                var p = new Pin(Mapa)
                {
                    Type = PinType.Icon,
                    Label = a.Titulo ?? "",
                    Position = new Position(a.Location.lat, a.Location.lng),
                    Icon = logo,
                    Address = a.Descripcion,
                    Scale = scale,
                    Anchor = new Microsoft.Maui.Graphics.Point(0, 0)
                };

                p.Callout.Title = a.Titulo ?? string.Empty;
                string dist = a.Distancia.ToTextoDistancia(sistema);

                p.Callout.Subtitle = a.Descripcion + Environment.NewLine + dist;
                p.Callout.Type = CalloutType.Detail;
                // The callout anchor height follows the pin scale, e.g. 32 * 0.75 = 24 at zoom 16.
                p.Callout.Anchor = new(5, 32 * p.Scale);
                mapPins.Add(p);
            }

            // Pins are replaced in one AddRange after clearing rather than added one by one.
            Mapa.Pins.Clear();
            ((ObservableRangeCollection<Pin>)Mapa.Pins).AddRange(mapPins);
            _mutex.ReleaseMutex();

            // Only a batch of exactly 100 antennas shows the toast, and never on the first such
            // batch.
            if (count == 100)
            {
                if (!_firstShot)
                {
                    Toast.Make(AppResources.LimiteExcedido, duration: CommunityToolkit.Maui.Core.ToastDuration.Short).Show();
                }

                _firstShot = false;
            }
        }

        private void Mapa_PinClicked(object? sender, PinClickedEventArgs e)
        {
            e.Pin.ShowCallout();
            e.Handled = true;
        }

        /// <summary>
        /// Loaded logos are scaled down to the inner 60 % of the icon (76×76 from 128). Only the
        /// lookup reads the logos dictionary; resized bitmaps are not added to it, and GetPin
        /// disposes each one once drawn.
        /// </summary>
        private SKBitmap? GetBitmapLogo(string logo)
        {
            if (logos.ContainsKey(logo))
            {
                return logos[logo];
            }

            var dir = Path.Combine(FileSystem.CacheDirectory, "logos");
            var file = Path.Combine(dir, logo);

            if (File.Exists(file))
            {
                using var bitmap = SKBitmap.Decode(file);
                // 128 * 0.6 = 76.8, truncated to 76 by 76 pixels, in a 16-bit ARGB format.
                var resizedBitmap = new SKBitmap((int)(iconoAntenaWidth * logoScale), (int)(iconoAntenaHeight * logoScale), SKColorType.Argb4444, SKAlphaType.Premul);
                bitmap.ScalePixels(resizedBitmap, SKFilterQuality.Medium);
                return resizedBitmap;
            }

            return null;
        }

        private byte[] GetPin(string mcc, string mnc)
        {
            // Locked because RefrescarIconosMessage clears this cache from its own handler.
            lock (pins)
            {
                if (pins.ContainsKey((mcc, mnc)))
                {
                    return pins[(mcc, mnc)];
                }
                var logo = _vm.GetLogo(mcc, mnc);
                using var logoBitmap = new SKBitmap(logoInfo);
                using var c = new SKCanvas(logoBitmap);
                using var paint = new SKPaint() { IsAntialias = true };
                // The base antenna icon is drawn first; operators with no logo name or no cached
                // file get only this.
                c.DrawBitmap(iconoAntena, 0, 0, paint);

                if (logo is not null)
                {
                    using var logoImage = GetBitmapLogo(logo);
                    if (logoImage is not null)
                    {
                        // Clipping to the circle and drawing white with Src replaces the icon's
                        // pixels inside the circle, giving the logo a white disc.
                        c.ClipPath(logoPath, SKClipOperation.Intersect, false);
                        c.DrawColor(SKColors.White, SKBlendMode.Src);
                        // Offset (128 - 76.8) / 2 = 25.6 centres the logo, covering 25.6 to 101.6
                        // while the circle spans about 26.6 to 101.4.
                        c.DrawBitmap(logoImage, (iconoAntenaWidth - iconoAntenaWidth * logoScale) / 2, (iconoAntenaHeight - iconoAntenaHeight * logoScale) / 2, paint);
                    }
                }
                using var img = SKImage.FromBitmap(logoBitmap);
                using var data = img.Encode(SKEncodedImageFormat.Png, 100);
                // Stored as PNG bytes so later pins for the same pair reuse the encoded icon.
                pins[(mcc, mnc)] = data.ToArray();
                return pins[(mcc, mnc)];
            }
        }
    }
}
