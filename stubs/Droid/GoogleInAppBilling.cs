// Stand-in for Google Play Billing on Android (a store service this build cannot reach): the store answers,
// offers a small catalogue with a price and holds no purchase, so every answer is unpaid. Only a test's own
// call may add to Compras or make the store unreachable.
using Antenas.Forms.Interfaces;
using Antenas.Forms.Models;

namespace Antenas.Forms.Droid.Services;

public class GoogleInAppBilling : INativeInAppBilling
{
    private static readonly Dictionary<string, string> Catalogo = new() { ["devsupport"] = "US$ 1,99" };

    public bool TiendaDisponible { get; set; } = true;

    public List<Producto> Compras { get; } = new();

    public Task<bool> ConnectAsync(TipoBilling tipo) => Task.FromResult(TiendaDisponible);

    public Task<List<Producto>> GetPurchasesAsync(TipoBilling tipo) => Task.FromResult(Compras.ToList());

    public Task<Compra> PurchaseAsync(string productId, TipoBilling tipo, string payload) =>
        Task.FromResult(new Compra { State = TipoEstado.Cancelado });

    public Task<bool> AcknowledgePurchaseAsync(string token) => Task.FromResult(false);

    public Task DisconnectAsync() => Task.CompletedTask;

    public Task<Producto> GetProductInfoAsync(TipoBilling tipo, string productId) =>
        Task.FromResult(Catalogo.TryGetValue(productId, out var precio) ? new Producto { ProductId = productId, LocalizedPrice = precio } : null);
}
