/*
 * Code-behind for a MAUI content page whose layout is compiled from XAML.
 */
using Microsoft.Maui.Controls.Xaml;
namespace Antenas.Forms.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class IntroPage : global::Microsoft.Maui.Controls.ContentPage
    {
        public IntroPage()
        {
// Creates the XAML-declared controls; use them only after this call.
InitializeComponent();
        }
}
}
