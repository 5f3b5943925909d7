/*
 * Code-behind for a MAUI page that loads its XAML markup and implements Prism's flyout page
 * options.
 */
using Antenas.Forms.ViewModels;
using Microsoft.Maui.Controls.Shapes;
using Prism.Navigation;
using System.Diagnostics.CodeAnalysis;

namespace Antenas.Forms.Views;

[SuppressMessage("", "XC0103")]
public partial class MenuLateralPage : ContentPage, IFlyoutPageOptions
{
    public MenuLateralPage()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Returning false makes Prism close the flyout once a navigation completes.
    /// </summary>
    public bool IsPresentedAfterNavigation => false;
}
