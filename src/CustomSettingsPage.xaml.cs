using Microsoft.AppCenter.Analytics;
using UXDivers.Grial;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Expand
{
    public partial class CustomSettingsPage : ContentPage
    {
        public CustomSettingsPage()
        {
            // Loads the XAML layout; named elements stay null until this runs.
            // Builds the page from its XAML, including styles and translated title.
            InitializeComponent();
        }
    }
}
