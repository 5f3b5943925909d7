/*
 * Declares purchase operations: connect with a listener, check, buy, and fetch a subscription
 * value.
 */
namespace Antenas.Forms.Interfaces;

public interface IInAppBillingHelper
{
    Task<bool> Connect(IPurchaseListener pl);

    bool EstaComprado(PurchaseType p);

    Task<bool> Comprar(PurchaseType p);

    Task<string> ObtenerValorSuscripcion();
}
