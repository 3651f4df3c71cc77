using Xamarin.Essentials;
using Xamarin.Forms;

namespace Expand
{
    public partial class CustomSettingsPage : ContentPage
    {
        public CustomSettingsPage()
        {
            // Builds the page from its XAML, including styles and translated title.
            this.InitializeComponent();
        }
    }
}
