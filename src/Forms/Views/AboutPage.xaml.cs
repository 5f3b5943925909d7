/*
 * Code-behind of the about page, which only loads its XAML.
 */
namespace Antenas.Forms.Views
{
    public partial class AboutPage : ContentPage
    {
        public AboutPage()
        {
            InitializeComponent();
        }
    }
}
