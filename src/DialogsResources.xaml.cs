using Xamarin.Forms.Xaml;

namespace Expand
{
    public partial class DialogsResources : Xamarin.Forms.ResourceDictionary
    {
        public DialogsResources()
        {
            // Loads the styles declared in the XAML; without it the dictionary stays empty.
            InitializeComponent();
        }
    }
}
