/*
 * Backs the preferences popup. Its three settings start from the values saved in Preferences, and
 * each generated On...Changed hook writes a new value back as soon as it is set; a theme change is
 * also applied to the running app. Its commands reload the data and then tell listeners to redraw
 * icons, or close the topmost popup.
 */
using Antenas.Forms.Interfaces;
using Antenas.Forms.Models;
using CommunityToolkit.Maui.Core;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;

namespace Antenas.Forms.ViewModels;

/// <summary>
/// Each choice is stored at once under the keys the rest of the app reads.
/// </summary>
public partial class PreferenciasPageViewModel : ObservableObject
{
    private readonly IDataService _dataService;
    private readonly IPopupService _popupService;

    public SistemaDeMedida[] SistemasDeMedida { get; } = Enum.GetValues<SistemaDeMedida>();

    public AppTheme[] Temas { get; } = [AppTheme.Unspecified, AppTheme.Light, AppTheme.Dark];

    [ObservableProperty]
    private SistemaDeMedida sistemaDeMedida = (SistemaDeMedida)Preferences.Get("SistemaDeMedida", 0);

    [ObservableProperty]
    private AppTheme userAppTheme = Enum.TryParse(Preferences.Get("UserAppTheme", "Unspecified"), out AppTheme tema) ? tema : AppTheme.Unspecified;

    [ObservableProperty]
    private bool serviciosUbicacion = Preferences.Get("ServiciosUbicacion", true);

    public PreferenciasPageViewModel(IDataService dataService, IPopupService popupService)
    {
        _dataService = dataService;
        _popupService = popupService;
    }

    partial void OnSistemaDeMedidaChanged(SistemaDeMedida value) => Preferences.Set("SistemaDeMedida", (int)value);

    partial void OnUserAppThemeChanged(AppTheme value)
    {
        Preferences.Set("UserAppTheme", value.ToString());
        Application.Current!.UserAppTheme = value;
    }

    partial void OnServiciosUbicacionChanged(bool value) => Preferences.Set("ServiciosUbicacion", value);

    [RelayCommand]
    private async Task Refrescar()
    {
        // The reload is awaited before the message is sent, so listeners redraw from the new data.
        await _dataService.Refrescar(true);
        WeakReferenceMessenger.Default.Send(new RefrescarIconosMessage());
    }

    [RelayCommand]
    private Task Cerrar() => _popupService.ClosePopupAsync();
}
