/*
 * Code-behind of the antenna list page, which only loads its XAML.
 */
namespace Antenas.Forms.Views
{
    public partial class ListaAntenasPage : ContentPage
    {
        public ListaAntenasPage()
        {
            InitializeComponent();
        }
    }
}
