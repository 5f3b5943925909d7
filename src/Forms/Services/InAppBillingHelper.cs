/*
 * Wraps a native in-app billing service to manage one subscription product per platform, plus an
 * optional durable remove-ads product, and reports the result as one cached purchased flag.
 * Connect restores that flag at startup from the store's existing purchases, Comprar runs a new
 * purchase and acknowledges it, and ObtenerValorSuscripcion reads the localized price. Each
 * operation opens its own store connection and closes it in a finally block, so no connection is
 * shared between calls. A purchase token and an acknowledged flag are kept in Preferences, so a
 * purchase that Comprar could not acknowledge is acknowledged on a later Connect.
 */
using Antenas.Forms.Interfaces;
using Antenas.Forms.Models;
using Prism.Services;
using Device = Microsoft.Maui.Controls.Device;

namespace Antenas.Forms.Services;

public class InAppBillingHelper : IInAppBillingHelper
{
    /// <summary>
    /// Product ids are chosen per platform in the constructor; an empty RemoveAdsId makes Connect
    /// skip the durable-product check.
    /// </summary>
    private readonly string RemoveAdsId;
    private readonly string DevSupportId;

    /// <summary>
    /// Set by Connect and cleared by Disconnect; Comprar notifies it only if Connect ran first, and
    /// every call goes through the null-conditional operator.
    /// </summary>
    private IPurchaseListener _listener;

    private const TipoBilling purchaseTypeRemoveAds = TipoBilling.Durable;
    private const TipoBilling purchaseTypeDevSupport = TipoBilling.Suscripcion;


    // No se pq pero usando consumibles falla. En la tienda está como No consumible

    private const string payload = "devId";

    /// <summary>
    /// One in-memory flag shared by both product types; it is not persisted, so it stays false
    /// until Connect or Comprar confirms a purchase.
    /// </summary>
    private bool _estaComprado = false;

    private readonly INativeInAppBilling _inAppBilling;
    private readonly IPageDialogService _pageDialogService;

    /// <summary>
    /// Preference keys for the token of the last purchased or pending subscription and for whether
    /// that token has been acknowledged.
    /// </summary>
    public const string IABPendingToken = "IABPendingToken";
    public const string IABAcknowledged = "IABAcknowledged";

    public InAppBillingHelper(INativeInAppBilling inAppBilling, IPageDialogService pageDialogService)
    {
        _inAppBilling = inAppBilling;
        _pageDialogService = pageDialogService;

        if (Device.RuntimePlatform == Device.WinUI)
        {
            RemoveAdsId = string.Empty;
            DevSupportId = "STORE_PRODUCT_ID";
        }
        else if (Device.RuntimePlatform is Device.iOS)
        {
            RemoveAdsId = string.Empty;
            DevSupportId = "devsupport_antenas";
        }
        else
        {
            RemoveAdsId = string.Empty;
            DevSupportId = "devsupport";
        }
    }

    public async Task<bool> Connect(IPurchaseListener pl)
    {
        _listener = pl;

        if (!string.IsNullOrEmpty(RemoveAdsId))
        {
            try
            {
                var success = await _inAppBilling.ConnectAsync(purchaseTypeRemoveAds);

                if (!success)
                {
                    return false;
                }

                var productos = await _inAppBilling.GetPurchasesAsync(purchaseTypeRemoveAds);

                // The comparison with true turns a null purchase list into false.
                if (productos?.Any(p => p.ProductId == RemoveAdsId && p.State == TipoEstado.Comprado) == true)
                {
                    _listener?.ItemPurchased(PurchaseType.RemoveAds);

                    _estaComprado = true;

                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                // Disconnect still runs after the early returns inside the try.
                await _inAppBilling.DisconnectAsync();
            }
        }

        try
        {
            var success = await _inAppBilling.ConnectAsync(purchaseTypeDevSupport);

            if (!success)
            {
                return false;
            }

            var productos = await _inAppBilling.GetPurchasesAsync(purchaseTypeDevSupport);

            var prevToken = Preferences.Get(IABPendingToken, string.Empty);
            var prevAcknowledged = Preferences.Get(IABAcknowledged, false);

            if (productos?.Any(p => p.ProductId == DevSupportId && p.State == TipoEstado.Comprado) == true)
            {
                // Handles a token saved by Comprar that was never acknowledged. Example: Comprar
                // saved token T with acknowledged false; once the store lists the subscription as
                // purchased, T is acknowledged here, the listener fires and both keys are removed.
                // If acknowledgement fails, false is returned and the keys stay for the next
                // Connect.
                if (!string.IsNullOrEmpty(prevToken) && !prevAcknowledged)
                {
                    var ack = await _inAppBilling.AcknowledgePurchaseAsync(prevToken);
                    if (!ack)
                    {
                        Microsoft.AppCenter.Analytics.Analytics.TrackEvent("AcknowledgePurchaseFailure");
                        _estaComprado = false;
                        return false;
                    }

                    Microsoft.AppCenter.Analytics.Analytics.TrackEvent("AcknowledgePurchaseSuccess");
                    _listener?.ItemPurchased(PurchaseType.RemoveAds);
                    _estaComprado = true;
                    Preferences.Remove(IABPendingToken);
                    Preferences.Remove(IABAcknowledged);
                }

                // Covers a purchase that was already acknowledged or was restored from the store;
                // the listener is notified only while the flag is still false.
                if (!_estaComprado)
                {
                    _listener?.ItemPurchased(PurchaseType.RemoveAds);

                    _estaComprado = true;
                }

                return true;
            }
        }
        catch (Exception)
        {
        }
        finally
        {
            await _inAppBilling.DisconnectAsync();
        }

        // Reached when no purchased subscription is listed or when an exception was caught above.
        return true;
    }

    /// <summary>
    /// Returns the shared flag whatever type is requested.
    /// </summary>
    public bool EstaComprado(PurchaseType p)
    {
        return _estaComprado;
    }

    public async Task<bool> Comprar(PurchaseType p)
    {
        var success = false;

        try
        {
            var isAvailable = await _inAppBilling.ConnectAsync(purchaseTypeDevSupport);

            if (!isAvailable)
            {
                await _pageDialogService.DisplayAlertAsync(Antenas.Maui.Resources.Strings.AppResources.TitleError, Antenas.Maui.Resources.Strings.AppResources.StoreNotAvailable, "Ok");
                return false;
            }

            var purchase = await _inAppBilling.PurchaseAsync(DevSupportId, purchaseTypeDevSupport, payload);

            if (purchase != null)
            {
                const TipoEstado estadoPurchased = TipoEstado.Comprado;
                const TipoEstado estadoPending = TipoEstado.Pendiente;

                switch (purchase.State)
                {
                    case estadoPurchased:
                        Microsoft.AppCenter.Analytics.Analytics.TrackEvent("PurchaseCompleted");

                        // The token is saved before acknowledging, so if acknowledgement fails or
                        // the app stops, Connect can retry it later.
                        Preferences.Set(IABPendingToken, purchase.Token);
                        Preferences.Set(IABAcknowledged, false);

                        var acknowledged = await _inAppBilling.AcknowledgePurchaseAsync(purchase.Token);

                        if (acknowledged)
                        {
                            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("PurchaseAcknowledged");
                            Preferences.Set(IABAcknowledged, true);
                            _listener?.ItemPurchased(PurchaseType.RemoveAds);
                            _estaComprado = true;
                        }
                        else
                        {
                            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("PurchaseNotAcknowledged");

                            // The purchase still counts as success for the caller, but the flag is
                            // left unchanged and the user is told the purchase is pending.
                            await _pageDialogService.DisplayAlertAsync(Antenas.Maui.Resources.Strings.AppResources.TitleMessage, Antenas.Maui.Resources.Strings.AppResources.PendingPurchase, "Ok");
                        }

                        success = true;
                        break;
                    // The token is saved as unacknowledged; Connect acknowledges it only once the
                    // store reports the subscription as purchased.
                    case estadoPending:
                        Microsoft.AppCenter.Analytics.Analytics.TrackEvent("PurchasePending");

                        Preferences.Set(IABPendingToken, purchase.Token);
                        Preferences.Set(IABAcknowledged, false);

                        await _pageDialogService.DisplayAlertAsync(Antenas.Maui.Resources.Strings.AppResources.TitleMessage, Antenas.Maui.Resources.Strings.AppResources.PendingPurchase, "Ok");

                        _estaComprado = false;
                        success = false;
                        break;
                    // Any other state leaves success false; a null purchase skips the switch, so
                    // success stays false and the flag is unchanged.
                    default:
                        _estaComprado = false;
                        success = false;
                        break;
                }
            }
        }
        catch (NativeInAppBillingException ex)
        {
            var message = ex.Message;
            // Billing exceptions with a blank message are neither tracked nor shown.
            if (!string.IsNullOrWhiteSpace(message))
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);

                await _pageDialogService.DisplayAlertAsync(Antenas.Maui.Resources.Strings.AppResources.TitleMessage, message, "Ok");
            }
        }
        catch (Exception ex)
        {
            Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
        }
        finally
        {
            await _inAppBilling.DisconnectAsync();
        }

        return success;
    }

    /// <summary>
    /// Only drops the listener, since each operation already closes its own store connection.
    /// </summary>
    public void Disconnect()
    {
        _listener = null;
    }

    /// <summary>
    /// Returns the subscription's localized price, or an empty string when the store is
    /// unavailable, the product is not found or any exception occurs.
    /// </summary>
    public async Task<string> ObtenerValorSuscripcion()
    {
        string valor = string.Empty;

        try
        {
            if (await _inAppBilling.ConnectAsync(purchaseTypeDevSupport))
            {
                var productInfo = await _inAppBilling.GetProductInfoAsync(purchaseTypeDevSupport, DevSupportId);

                if (productInfo != null)
                {
                    valor = productInfo.LocalizedPrice ?? "";
                }
            }
        }
        catch (Exception)
        {
        }
        finally
        {
            await _inAppBilling.DisconnectAsync();
        }

        return valor;
    }
}
