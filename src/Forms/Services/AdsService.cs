/*
 * Holds whether ads show, as an observable flag. CheckAdsVisible connects to billing with this
 * service as the purchase listener, then sets the flag from whether the remove-ads item is owned;
 * only this method can set it back to true. A successful purchase through Comprar, or a purchase
 * reported back through ItemPurchased, clears it.
 */
using Antenas.Forms.Interfaces;
using CommunityToolkit.Mvvm.ComponentModel;

namespace Antenas.Forms.Services;

/// <summary>
/// Ads stay visible until the billing helper reports the remove-ads purchase.
/// </summary>
public partial class AdsService : ObservableObject, IAdsService, IPurchaseListener
{
    private readonly IInAppBillingHelper _billing;

    [ObservableProperty]
    private bool adsVisible = true;

    public AdsService(IInAppBillingHelper billing)
    {
        _billing = billing;
    }

    public async Task<bool> CheckAdsVisible()
    {
        await _billing.Connect(this);
        AdsVisible = !_billing.EstaComprado(PurchaseType.RemoveAds);
        return AdsVisible;
    }

    public async Task<bool> Comprar(PurchaseType p)
    {
        var comprado = await _billing.Comprar(p);
        if (comprado)
        {
            AdsVisible = false;
        }
        return comprado;
    }

    public void ItemPurchased(PurchaseType p)
    {
        AdsVisible = false;
    }
}
