/*
 * Declares platform billing operations keyed by TipoBilling: connect, list purchases, buy with a
 * payload, acknowledge by token, disconnect and query product details.
 */
using Antenas.Forms.Models;

namespace Antenas.Forms.Interfaces;

public interface INativeInAppBilling
{
    Task<bool> ConnectAsync(TipoBilling tipo);

    Task<List<Producto>> GetPurchasesAsync(TipoBilling tipo);

    Task<Compra> PurchaseAsync(string productId, TipoBilling tipo, string payload);

    Task<bool> AcknowledgePurchaseAsync(string token);

    Task DisconnectAsync();

    Task<Producto> GetProductInfoAsync(TipoBilling tipo, string productId);
}
