/*
 * Builds an About page bound to a RichAboutViewModel and constructs each testimonial's view in
 * code. CreateTestimonialView stacks a name, a title, a rating, the testimonial text and a cached
 * logo, each bound by property name to the item it is shown for. TryFindResource supplies the bold
 * label style, looking first in the page's resources and then in the application's. The nested
 * loader calls back into the page to produce one new view per request.
 */
using Expand.ViewModels;
using FFImageLoading.Forms;
using UXDivers.Grial;
using Xamarin.Forms;

namespace Expand
{
    public partial class RichAboutPage : ContentPage
    {
        private ScrollViewScrollBehavior scroll;
        private IndicatorView indicator;

        public RichAboutPage()
        {
            InitializeComponent();
            // Child views inherit this context, so bindings declared in the XAML resolve against
            // the view model.
            BindingContext = new RichAboutViewModel();
        }

        private View CreateTestimonialView()
        {
            var layout = new StackLayout
            {
                Spacing = 0,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(40, 0)
            };

            var nameLabel = new Label
            {
                FontSize = 18
            };
            // If neither dictionary has the key, the label keeps its default style.
            if (TryFindResource("LabelBoldStyle", out var style))
                nameLabel.Style = style as Style;
            // The property names resolve against the binding context of each templated item, not
            // the page's view model.
            nameLabel.SetBinding(Label.TextProperty, "Name");
            nameLabel.HorizontalTextAlignment = TextAlignment.Center;
            layout.Children.Add(nameLabel);

            var titleLabel = new Label
            {
                FontSize = 12
            };
            titleLabel.SetBinding(Label.TextProperty, "Title");
            // A dynamic resource keeps the colour in step if the ComplementColor entry is replaced
            // at runtime.
            titleLabel.SetDynamicResource(Label.TextColorProperty, "ComplementColor");
            titleLabel.HorizontalTextAlignment = TextAlignment.Center;
            layout.Children.Add(titleLabel);

            var rating = new Rating
            {
                Margin = new Thickness(0, 10)
            };
            rating.SetBinding(Rating.ValueProperty, "Rating");
            // The maximum is fixed, so an item rating of 4 shows as four of five.
            rating.SetValue(Rating.MaxProperty, 5d);
            rating.HorizontalOptions = LayoutOptions.Center;
            // Scale is a render transform, so the rating keeps its full-size layout space.
            rating.Scale = 0.75;
            layout.Children.Add(rating);

            var testimonialLabel = new Label
            {
                FontSize = 12
            };
            testimonialLabel.SetBinding(Label.TextProperty, "Testimonial");
            testimonialLabel.HorizontalTextAlignment = TextAlignment.Center;
            layout.Children.Add(testimonialLabel);

            var logo = new CachedImage
            {
                HeightRequest = 40,
                Margin = new Thickness(0, 20)
            };
            logo.SetBinding(CachedImage.SourceProperty, "CompanyLogo");
            layout.Children.Add(logo);

            var grid = new Grid();
            grid.Children.Add(layout);
            return grid;
        }

        private bool TryFindResource(string key, out object value)
        {
            // Checking the page first lets a page-level entry override an application-level entry
            // with the same key.
            if (Resources != null && Resources.TryGetValue(key, out value))
                return true;

            // The out value needs assigning here because the short-circuit skips the second
            // TryGetValue when there is no current application.
            value = null;
            return Application.Current != null
                && Application.Current.Resources != null
                && Application.Current.Resources.TryGetValue(key, out value);
        }

        // The testimonial template's loader: InitializeComponent hands it the page and the
        // carousel calls LoadDataTemplate once per item.
        private sealed class bh
        {
            public object[] parentValues;
            public RichAboutPage root;

            public object LoadDataTemplate()
            {
                // Each call builds a separate view tree, so templated items never share controls.
                return root.CreateTestimonialView();
            }
        }
    }
}
