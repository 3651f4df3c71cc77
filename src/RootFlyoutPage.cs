using Xamarin.Forms;

namespace Expand
{
    public class RootFlyoutPage : FlyoutPage
    {
        // The menu opens its pages as the detail; a page passed in starts the menu on Results.
        public RootFlyoutPage(Page page = null)
        {
            Flyout = new MainMenuPage(detail => Detail = detail, page);
        }
    }
}
