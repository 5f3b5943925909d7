/*
 * Preferences view that binds to the view model passed to its constructor.
 */
using Antenas.Forms.ViewModels;

namespace Antenas.Forms.Views
{
    public partial class PreferenciasPage
    {
        public PreferenciasPage(PreferenciasPageViewModel vm)
        {
            InitializeComponent();
            BindingContext = vm;
        }
    }
}
