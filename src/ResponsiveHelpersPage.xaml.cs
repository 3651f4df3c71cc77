/*
 * Backs a Xamarin.Forms page whose content is defined in XAML.
 */
using Xamarin.Forms;

namespace Expand
{
    public partial class ResponsiveHelpersPage : ContentPage 
    {
        public ResponsiveHelpersPage()
        {
            // Loads the XAML-declared layout; it must run before the page is used.
            InitializeComponent();
        }
    }
}
