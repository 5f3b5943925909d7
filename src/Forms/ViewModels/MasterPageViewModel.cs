/*
 * Backs the app's side menu. It holds a fixed list of four entries, each with an icon glyph,
 * localized text and a page name. Its command navigates through Prism to the selected entry's
 * page, wrapped in a navigation page.
 */
using Antenas.Maui.Resources.Strings;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Prism.Navigation;

namespace Antenas.Forms.ViewModels;

public record MenuItem(string Icono, string Texto, string Pagina);

public partial class MasterPageViewModel : ObservableObject
{
    private readonly INavigationService _navigationService;

    public string Title => AppResources.AppTitle;

    public List<MenuItem> Menu { get; } =
    [
        new("\uf279", AppResources.MenuMapa, "MainPage"),
        new("\uf03a", AppResources.MenuLista, "ListaAntenasPage"),
        new("\uf06b", AppResources.MenuQuitarPublicidad, "SuscripcionPage"),
        new("\uf05a", AppResources.MenuAcercaDe, "AboutPage"),
    ];

    [ObservableProperty]
    private MenuItem? menuSeleccionado;

    public MasterPageViewModel(INavigationService navigationService)
    {
        _navigationService = navigationService;
    }

    [RelayCommand]
    private async Task ItemSeleccionado()
    {
        // With no selection (null) the command does nothing, so clearing the selection never
        // navigates.
        if (MenuSeleccionado is not null)
        {
            await _navigationService.NavigateAsync($"NavigationPage/{MenuSeleccionado.Pagina}");
        }
    }
}
