/*
 * Creates the main menu page and binds it to a view model that gets the page's navigation, the
 * callback for opening a page as root, and an optional page.
 */
using System;
using UXDivers.Grial;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Expand
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainMenuPage : ContentPage
    {
        public MainMenuPage(Action<Page> openPageAsRoot, Page page = null)
        {
            InitializeComponent();

            // With no page given, the view model is built through the overload without a page
            // instead of being handed null.
            if (page == null)
                BindingContext = new MainMenuViewModel(Navigation, openPageAsRoot);
            else
                BindingContext = new MainMenuViewModel(Navigation, openPageAsRoot, page);
        }
    }
}
