/*
 * Builds in code the small views the app uses for branding and as menu, Home square and carousel
 * item templates. Each template binds its labels and images by property name to the item that
 * becomes its BindingContext. The constructors read the LabelBoldStyle and FontIcon styles through
 * the Application.Current.Resources indexer, which throws if a key is missing, so the app's
 * resources must be loaded first.
 */
using Xamarin.Forms;

namespace Expand
{
    public class BrandBlock : ContentView
    {
        public BrandBlock()
        {
            Content = new Label { Text = "Expand", FontSize = 28, TextColor = Color.White, Style = (Style)Application.Current.Resources["LabelBoldStyle"] };
        }
    }

    // A menu entry: its icon glyph and name.
    public class MainMenuItemTemplate : ContentView
    {
        public MainMenuItemTemplate()
        {
            var icon = new Label { Style = (Style)Application.Current.Resources["FontIcon"], FontSize = 22, TextColor = Color.White, VerticalOptions = LayoutOptions.Center };
            icon.SetBinding(Label.TextProperty, "Icon");
            var name = new Label { FontSize = 16, TextColor = Color.White, VerticalOptions = LayoutOptions.Center };
            name.SetBinding(Label.TextProperty, "Name");
            // Thickness(28, 0) pads only the left and right, leaving the row's height to the list.
            Content = new StackLayout { Orientation = StackOrientation.Horizontal, Padding = new Thickness(28, 0), Spacing = 16, Children = { icon, name } };
        }
    }

    // A Home square: a notice's image and title.
    public class HomeSquareItemTemplate : ContentView
    {
        public HomeSquareItemTemplate()
        {
            var image = new Image { Aspect = Aspect.AspectFill };
            image.SetBinding(Image.SourceProperty, "Image");
            var title = new Label { FontSize = 14, TextColor = Color.White, VerticalOptions = LayoutOptions.End, Margin = 10, Style = (Style)Application.Current.Resources["LabelBoldStyle"] };
            title.SetBinding(Label.TextProperty, "Title");
            // Both children share one grid cell, so the title sits over the image at its bottom;
            // the blue shows where the image leaves gaps.
            Content = new Grid { BackgroundColor = Color.FromHex("#1924AE"), Children = { image, title } };
        }
    }

    // A Home carousel header: image, title and subtitle.
    public class DashboardCarouselHeaderItemTemplate : ContentView
    {
        public DashboardCarouselHeaderItemTemplate()
        {
            var image = new Image { Aspect = Aspect.AspectFill };
            image.SetBinding(Image.SourceProperty, "Image");
            var title = new Label { FontSize = 22, TextColor = Color.White, Style = (Style)Application.Current.Resources["LabelBoldStyle"] };
            title.SetBinding(Label.TextProperty, "Title");
            var subtitle = new Label { FontSize = 14, TextColor = Color.White };
            subtitle.SetBinding(Label.TextProperty, "Subtitle");
            // The text stack is added after the image in the same cell, so it lies on top of it.
            Content = new Grid { Children = { image, new StackLayout { Padding = 20, VerticalOptions = LayoutOptions.Center, Children = { title, subtitle } } } };
        }
    }
}
