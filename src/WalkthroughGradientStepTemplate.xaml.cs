/*
 * Code-behind for a XAML-compiled walkthrough step template; only its constructor loads the
 * markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using UXDivers.Grial;

namespace Expand
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WalkthroughGradientStepTemplate : WalkthroughBaseStepItemTemplate
    {
        
        public WalkthroughGradientStepTemplate()
        {
            // Builds the controls declared in the paired XAML, so it must run first.
            InitializeComponent();
        }
    }
}
