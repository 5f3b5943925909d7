/*
 * xUnit makes a new instance per test, so each test gets its own host on a new folder and a helper
 * that the constructor connects once over an empty purchase list. Tienda scripts the store: what a
 * purchase returns or throws, the bought products, and whether acknowledgement succeeds, and it
 * records every token it is asked to acknowledge. Dialogos stands in for the dialog service, the
 * purchase listener and the review service at once, recording messages and counting calls.
 */
using Antenas.Forms.Interfaces;
using Antenas.Forms.Models;
using Antenas.Forms.Services;
using Prism.Services;

namespace Antenas.Tests;

// The billing helper's and the review service's rules, against scripted store and dialog doubles.
public class FacturacionTests : IDisposable
{
    class Tienda : INativeInAppBilling
    {
        public Func<Compra> Compra = () => null!;
        public List<Producto> Compras = new();
        public bool Acepta = true;
        public List<string> Confirmados = new();
        public Task<bool> ConnectAsync(TipoBilling tipo) => Task.FromResult(true);
        public Task<List<Producto>> GetPurchasesAsync(TipoBilling tipo) => Task.FromResult(Compras);
        public Task<Compra> PurchaseAsync(string productId, TipoBilling tipo, string payload) => Task.FromResult(Compra());
        public Task<bool> AcknowledgePurchaseAsync(string token) { Confirmados.Add(token); return Task.FromResult(Acepta); }
        public Task DisconnectAsync() => Task.CompletedTask;
        public Task<Producto> GetProductInfoAsync(TipoBilling tipo, string productId) => Task.FromResult<Producto>(null!);
    }

    class Dialogos : IPageDialogService, IPurchaseListener, INativeReviewService
    {
        public List<string> Mensajes = new();
        public int Compras, Resenas;
        public Task DisplayAlertAsync(string title, string message, string cancelButton) { Mensajes.Add(message); return Task.CompletedTask; }
        public Task<bool> DisplayAlertAsync(string title, string message, string acceptButton, string cancelButton) { Mensajes.Add(message); return Task.FromResult(true); }
        public void ItemPurchased(PurchaseType p) => Compras++;
        public Task RequestReview(bool testMode) { Resenas++; return Task.CompletedTask; }
        public Task OpenStoreReviewPage() => Task.CompletedTask;
    }

    readonly Host.AntenasHost _host = Entorno.Iniciar();
    readonly Tienda _tienda = new();
    readonly Dialogos _dialogos = new();
    readonly InAppBillingHelper _helper;

    public FacturacionTests()
    {
        _helper = new InAppBillingHelper(_tienda, _dialogos);
        // Wait blocks here because a constructor cannot await.
        _helper.Connect(_dialogos).Wait();
    }

    public void Dispose() => _host.Dispose();

    [Fact]
    public async Task CompraConfirmadaQuitaLaPublicidad()
    {
        _tienda.Compra = () => new Compra { State = TipoEstado.Comprado, Token = "t1" };
        Assert.True(await _helper.Comprar(PurchaseType.RemoveAds));
        Assert.True(_helper.EstaComprado(PurchaseType.RemoveAds));
        Assert.Equal(1, _dialogos.Compras);
        Assert.True(Preferences.Get(InAppBillingHelper.IABAcknowledged, false));
    }

    [Fact]
    public async Task CompraSinConfirmarSeAvisaYSeConfirmaAlConectarDeNuevo()
    {
        _tienda.Compra = () => new Compra { State = TipoEstado.Comprado, Token = "t2" };
        // With acknowledgement refused, the purchase still returns true, but it is not counted as
        // bought and the pending-purchase notice is shown.
        _tienda.Acepta = false;
        Assert.True(await _helper.Comprar(PurchaseType.RemoveAds));
        Assert.False(_helper.EstaComprado(PurchaseType.RemoveAds));
        Assert.Contains(Antenas.Maui.Resources.Strings.AppResources.PendingPurchase, _dialogos.Mensajes);

        // Compras is the same list that GetPurchasesAsync returns, so the added item shows up at
        // the next Connect.
        _tienda.Compras.Add(new Producto { ProductId = "devsupport", State = TipoEstado.Comprado });
        Assert.False(await _helper.Connect(_dialogos));
        _tienda.Acepta = true;
        Assert.True(await _helper.Connect(_dialogos));
        // The pending token t2 is tried three times: once in Comprar and once per Connect. Connect
        // returns false while acknowledgement is refused, and the saved token is gone after it
        // succeeds.
        Assert.Equal(["t2", "t2", "t2"], _tienda.Confirmados);
        Assert.True(_helper.EstaComprado(PurchaseType.RemoveAds));
        Assert.False(Preferences.ContainsKey(InAppBillingHelper.IABPendingToken));
    }

    [Fact]
    public async Task CompraPendienteGuardaElTokenYNoQuitaLaPublicidad()
    {
        _tienda.Compra = () => new Compra { State = TipoEstado.Pendiente, Token = "t3" };
        // A pending state returns false, keeps the token for a later Connect, shows one message
        // and tries no acknowledgement.
        Assert.False(await _helper.Comprar(PurchaseType.RemoveAds));
        Assert.Equal("t3", Preferences.Get(InAppBillingHelper.IABPendingToken, ""));
        Assert.Single(_dialogos.Mensajes);
        Assert.Empty(_tienda.Confirmados);
    }

    [Fact]
    public async Task ErrorDeLaTiendaSoloSeMuestraConMensaje()
    {
        _tienda.Compra = () => throw new NativeInAppBillingException("sin saldo");
        Assert.False(await _helper.Comprar(PurchaseType.RemoveAds));
        // A message of only whitespace shows nothing, and both failures return false.
        _tienda.Compra = () => throw new NativeInAppBillingException(" ");
        Assert.False(await _helper.Comprar(PurchaseType.RemoveAds));
        Assert.Equal(["sin saldo"], _dialogos.Mensajes);
    }

    [Fact]
    public async Task LaResenaSePideALosSieteDiasYLuegoCadaSiete()
    {
        var resenas = new ReviewService(_dialogos, _dialogos);
        // With no LastAppRateCheck saved, the first call asks nothing and schedules the check
        // about seven days ahead.
        await resenas.AskForReview();
        Assert.Equal(0, _dialogos.Resenas);
        Assert.InRange(Preferences.Get("LastAppRateCheck", DateTime.MinValue), DateTime.Now.AddDays(6.9), DateTime.Now.AddDays(7));

        // A date one minute in the past makes the next call ask once and push the date seven days
        // on, so the call right after asks nothing.
        Preferences.Set("LastAppRateCheck", DateTime.Now.AddMinutes(-1));
        await resenas.AskForReview();
        await resenas.AskForReview();
        Assert.Equal(1, _dialogos.Resenas);
        Assert.InRange(Preferences.Get("LastAppRateCheck", DateTime.MinValue), DateTime.Now.AddDays(6.9), DateTime.Now.AddDays(7));
    }
}
