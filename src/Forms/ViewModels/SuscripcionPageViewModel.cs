/*
 * Backs the subscription page. On navigation it fetches the subscription price to show. Its
 * commands buy ad removal, recheck purchases through the ads service, or open the terms and
 * privacy addresses with the system launcher.
 */
using Antenas.Forms.Interfaces;
using Antenas.Maui;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Prism.Navigation;

namespace Antenas.Forms.ViewModels;

public partial class SuscripcionPageViewModel : ObservableObject, IInitialize
{
    private readonly IInAppBillingHelper _billing;
    private readonly IAdsService _adsService;

    [ObservableProperty]
    private string valorSuscripcion = string.Empty;

    public SuscripcionPageViewModel(IInAppBillingHelper billing, IAdsService adsService)
    {
        _billing = billing;
        _adsService = adsService;
    }

    /// <summary>
    /// This is async void because Prism's IInitialize is synchronous, so the price appears only
    /// when the call ends, and an exception thrown here does not reach the caller.
    /// </summary>
    public async void Initialize(INavigationParameters parameters)
    {
        ValorSuscripcion = await _billing.ObtenerValorSuscripcion();
    }

    [RelayCommand]
    private Task<bool> QuitarPublicidad() => _adsService.Comprar(PurchaseType.RemoveAds);

    /// <summary>
    /// Connecting again reads the store's purchases and updates the ads.
    /// </summary>
    [RelayCommand]
    private Task<bool> RestaurarCompras() => _adsService.CheckAdsVisible();

    [RelayCommand]
    private Task TerminosDeUso() => Launcher.OpenAsync(Constantes.URL_TERMINOS_DE_USO);

    [RelayCommand]
    private Task PoliticaPrivacidad() => Launcher.OpenAsync(Constantes.URL_POLITICA_PRIVACIDAD);
}
