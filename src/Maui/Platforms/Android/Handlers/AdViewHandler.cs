/*
 * Hosts a Google Mobile Ads banner for AdControlView on Android inside a RelativeLayout.
 * CreatePlatformView builds the layout and banner, then defers sizing and the first load to the
 * first global layout pass, when the container width is known. GetAdSize turns that width into an
 * anchored adaptive banner size in dp, and later arrange passes with a changed frame request a new
 * ad. The banner's listener sets the cross-platform view's HeightRequest to the loaded ad's
 * height, or to zero on failure, and DisconnectHandler detaches the layout listener and destroys
 * the banner.
 */
using Android.Widget;
using Antenas.Forms.Controls;
using Microsoft.Maui.Controls.Compatibility.Platform.Android;
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Platform;
using static Android.Views.ViewTreeObserver;
using AdSize = Android.Gms.Ads.AdSize;
using AdView = Android.Gms.Ads.AdView;

namespace Antenas.Maui.Platforms.Android.Handlers;


public class AdViewHandler : ViewHandler<AdControlView, RelativeLayout>
{
    private AdView _adView;
    private RelativeLayout _frame;
    private LayoutListener _layoutListener;
    private string adUnitId = string.Empty;
    /// <summary>
    /// Last arranged frame; Zero means no arrange has happened yet, which PlatformArrange uses to
    /// skip reloading on the first pass.
    /// </summary>
    private Microsoft.Maui.Graphics.Rect pastFrame = Microsoft.Maui.Graphics.Rect.Zero;

    public AdViewHandler() :base(PropertyMapper, CommandMapper)
    {

    }

    protected override RelativeLayout CreatePlatformView()
    {
        // Must be assigned before CrearAdView runs, because CrearAdView copies it into the
        // banner's AdUnitId.
        adUnitId = "ca-app-pub-0000000000000000/0000000000";

        var adLayout = new RelativeLayout(Microsoft.Maui.ApplicationModel.Platform.CurrentActivity);
        adLayout.LayoutParameters = new LinearLayout.LayoutParams(global::Android.Views.ViewGroup.LayoutParams.MatchParent, global::Android.Views.ViewGroup.LayoutParams.WrapContent);

        _adView = CrearAdView();
        _frame = adLayout;
        adLayout.AddView(_adView);

        //Evitar cargar el anuncio en el constructor, dará errores
        adLayout.ViewTreeObserver.AddOnGlobalLayoutListener(_layoutListener = new LayoutListener(
            () => {
                // The size is set before the load because the banner needs an AdSize before its
                // first request; the listener is kept in a field so DisconnectHandler can
                // unregister it.
                SetAdSize();
                LoadAd();
            }));
        return adLayout;
    }

    /// <summary>
    /// El primer anuncio que se intenta cargar falla, el de hue. Esto es un error de offset <see href="https://issuetracker.google.com/issues/148137113?pli=1"></see>
    /// <br/> Se puede solucionar: Dando un tamaño muy pequeño en el adsize, dando -ese es el nuestro- o problemas de sincronizacion.
    /// </summary>
    public class LayoutListener : Java.Lang.Object, IOnGlobalLayoutListener
    {
        private readonly Action _accion;
        private bool initialLayoutComplete = false;
        public LayoutListener( Action accion)
        {
            _accion = accion;
        }
        public void OnGlobalLayout()
        {
            // Global layout fires on every layout pass of the tree, and the listener stays
            // registered until DisconnectHandler, so this flag limits the action to the first
            // pass.
            if (initialLayoutComplete)
                return;

            initialLayoutComplete = true;
            _accion();
        }
    }
    private AdView CrearAdView()
    {
        RelativeLayout.LayoutParams adParams = new RelativeLayout.LayoutParams(global::Android.Views.ViewGroup.LayoutParams.MatchParent, global::Android.Views.ViewGroup.LayoutParams.WrapContent);
        // Centers the banner and pins it to the bottom of the container.
        adParams.AddRule(LayoutRules.CenterInParent);
        adParams.AddRule(LayoutRules.AlignParentBottom);

        AdView adView = new AdView(Microsoft.Maui.ApplicationModel.Platform.CurrentActivity);
        adView.AdUnitId = adUnitId;
        adView.AdListener = new MyAdlistener(VirtualView, adView);
        adView.LayoutParameters = adParams;

        return adView;
    }

    public override void PlatformArrange(Microsoft.Maui.Graphics.Rect frame)
    {
        base.PlatformArrange(frame);
        // Example: the first arrange only records the frame, since pastFrame is still Zero; a
        // later arrange with a different frame, such as after rotation, triggers a new request,
        // and an identical frame does nothing.
        if (pastFrame != Microsoft.Maui.Graphics.Rect.Zero && pastFrame != frame)
        {
            // The returned task is not awaited, so PlatformArrange does not wait for LoadAd to
            // finish.
            MainThread.InvokeOnMainThreadAsync(() =>
            {
                LoadAd();
            });
        }
        pastFrame = frame;
    }

    class MyAdlistener : global::Android.Gms.Ads.AdListener
    {
        private readonly AdControlView _ad;
        private readonly AdView _adView;

        public MyAdlistener(AdControlView ad, AdView adView)
        {
            _ad = ad;
            _adView = adView;
        }

        public override void OnAdLoaded()
        {
            base.OnAdLoaded();
            // Copies the loaded banner's height into the cross-platform view, so the control grows
            // to fit the ad; on failure it collapses to zero instead.
            _ad.HeightRequest = _adView.AdSize.Height;
        }

        public override void OnAdFailedToLoad(global::Android.Gms.Ads.LoadAdError p0)
        {
            base.OnAdFailedToLoad(p0);
            _ad.HeightRequest = 0;
        }
    }
    private void SetAdSize()
    {
        _adView.AdSize = GetAdSize(_frame); //LÍNEA MÁS IMPORTANTE
    }
    private void LoadAd()
    {
        var adRequest = new global::Android.Gms.Ads.AdRequest.Builder().Build();
        _adView.LoadAd(adRequest);
    }

    protected override void ConnectHandler(RelativeLayout platformView)
    {
        base.ConnectHandler(platformView);
    }

    protected override void DisconnectHandler(RelativeLayout platformView)
    {
        platformView.ViewTreeObserver?.RemoveOnGlobalLayoutListener(_layoutListener);
        // Null-conditional so a handler disconnected before a banner was created does not throw.
        _adView?.Destroy();
        base.DisconnectHandler(platformView);
    }

    /// <summary>
    /// Se calcula el adsize a partir del ancho del contenedor
    /// </summary>
    /// <param name="containerView">Contenedor del anuncio</param>
    /// <returns></returns>
    private AdSize GetAdSize(global::Android.Views.View containerView)
    {
        if (OperatingSystem.IsAndroidVersionAtLeast(30))
        {
            var bounds = Microsoft.Maui.ApplicationModel.Platform.CurrentActivity.WindowManager.CurrentWindowMetrics.Bounds;
            float widthPixels = containerView.Width;
            // Before the container's first layout its width is still 0, so the window width is
            // used instead.
            if (widthPixels == 0)
            {
                widthPixels = bounds.Width();
            }
            float density = Microsoft.Maui.ApplicationModel.Platform.CurrentActivity.Resources.DisplayMetrics.Density;
            // Converts pixels to dp, truncating. Example: 1080 px at density 2.625 gives 411.43,
            // which becomes 411.
            int adWidth = (int)(widthPixels / density);

            return AdSize.GetCurrentOrientationAnchoredAdaptiveBannerAdSize(Microsoft.Maui.ApplicationModel.Platform.CurrentActivity, adWidth);
        }
        else
        {
            global::Android.Util.DisplayMetrics displayMetrics = Microsoft.Maui.ApplicationModel.Platform.CurrentActivity.Resources.DisplayMetrics;
            // Below API 30 the full display width is used, whatever the container's width.
            float widthPixels = displayMetrics.WidthPixels;
            float density = displayMetrics.Density;
            int adWidth = (int)(widthPixels / density);

            return AdSize.GetCurrentOrientationAnchoredAdaptiveBannerAdSize(Microsoft.Maui.ApplicationModel.Platform.CurrentActivity, adWidth);
        }
    }


    /// <summary>
    /// Both mappers add no entries of their own, so only the standard view properties and commands
    /// from the base mappers apply.
    /// </summary>
    public static IPropertyMapper<AdControlView, AdViewHandler> PropertyMapper = new PropertyMapper<AdControlView, AdViewHandler>(ViewHandler.ViewMapper)
    {
    };

    public static CommandMapper<AdControlView, AdViewHandler> CommandMapper = new(ViewHandler.ViewCommandMapper)
    {
    };
}
