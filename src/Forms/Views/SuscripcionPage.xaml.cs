/*
 * Page whose constructor only loads the content declared in its XAML.
 */
using Antenas.Forms.ViewModels;

namespace Antenas.Forms.Views
{

    public partial class SuscripcionPage : ContentPage
    {
        public SuscripcionPage()
        {
            // Named XAML elements are unset until this call builds them.
            InitializeComponent();
        }
    }
}
