using Antenas.Forms.ViewModels;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;

namespace Antenas.Forms.Views
{
    public partial class MasterPage : FlyoutPage
    {
        /// <summary>
        /// Flyout content and its hamburger icon come from the XAML; the title binds to the view
        /// model's Title.
        /// </summary>
        public MasterPage() : base()
        {
            InitializeComponent();

            // Deshabilitar el swipe gesture en iOS para que no aparezca el menú lateral por defecto
            if (DeviceInfo.Platform == DevicePlatform.iOS)
            {
                // Only disables swipe; the menu still opens from the icon.
                IsGestureEnabled = false;
            }
        }
    }
}
