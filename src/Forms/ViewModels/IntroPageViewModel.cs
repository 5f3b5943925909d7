/*
 * Drives the intro carousel of three cards, keeping the index and the current card in step. Finish
 * records that the intro was seen, then navigates by an absolute path, which starts a new
 * navigation stack at the main page.
 */
using Antenas.Maui.Resources.Strings;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Prism.Navigation;

namespace Antenas.Forms.ViewModels;

public record CardItem(string Imagen, string Title, string Description);

/// <summary>
/// Position and CurrentItem follow each other; the arrows wrap around as the looping carousel does.
/// </summary>
public partial class IntroPageViewModel : ObservableObject
{
    private readonly INavigationService _navigationService;

    public List<CardItem> Items { get; } =
    [
        new("intro_mapa.png", AppResources.IntroMapaTitulo, AppResources.IntroMapaDescripcion),
        new("intro_buscar.png", AppResources.IntroBuscarTitulo, AppResources.IntroBuscarDescripcion),
        new("intro_lista.png", AppResources.IntroListaTitulo, AppResources.IntroListaDescripcion),
    ];

    [ObservableProperty]
    private int position;

    [ObservableProperty]
    private CardItem currentItem;

    [ObservableProperty]
    private bool lastSlide;

    public IntroPageViewModel(INavigationService navigationService)
    {
        _navigationService = navigationService;
        currentItem = Items[0];
    }

    /// <summary>
    /// Setting Position sets CurrentItem, and CurrentItem's handler sets Position back to the same
    /// index. The generated setter ignores an unchanged value, so the loop stops there. LastSlide
    /// is true only at index 2.
    /// </summary>
    partial void OnPositionChanged(int value)
    {
        CurrentItem = Items[value];
        LastSlide = value == Items.Count - 1;
    }

    /// <summary>
    /// A card from Items maps back to its own index.
    /// </summary>
    partial void OnCurrentItemChanged(CardItem value)
    {
        Position = Items.IndexOf(value);
    }

    /// <summary>
    /// Wraps backwards: from 0, (0 + 3 - 1) % 3 gives 2, the last card.
    /// </summary>
    [RelayCommand]
    private void PaginaAnterior() => Position = (Position + Items.Count - 1) % Items.Count;

    /// <summary>
    /// Wraps forwards: from 2, (2 + 1) % 3 gives 0.
    /// </summary>
    [RelayCommand]
    private void PaginaSiguiente() => Position = (Position + 1) % Items.Count;

    [RelayCommand]
    private async Task Finish()
    {
        // Records the intro as shown before navigating away.
        Preferences.Set("IntroShown", true);
        await _navigationService.NavigateAsync("/MasterPage/NavigationPage/MainPage");
    }
}
