/*
 * Declares an ad-visibility flag with async check and purchase operations.
 */
namespace Antenas.Forms.Interfaces
{
    public interface IAdsService
    {
        bool AdsVisible { get; set; }

        Task<bool> CheckAdsVisible();

        Task<bool> Comprar(PurchaseType p);
    }
}
