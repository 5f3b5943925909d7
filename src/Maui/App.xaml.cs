/*
 * Declares the app as a Prism application whose markup loads when constructed.
 */
using Prism;

namespace Antenas.Maui
{
	public partial class App : PrismApplication
    {
        public App()
        {
            // Loads the XAML-declared part of this partial class.
            InitializeComponent();
        }
    }
}
