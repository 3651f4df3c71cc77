using Xamarin.Forms;
using Xamarin.Forms.Markup;
using Xamarin.Forms.Xaml;

namespace Expand.Views {
	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class ResultsView : ContentView {
		public ResultsView () {
			InitializeComponent ();
            // The template is built in code once InitializeComponent has created testList; setting
            // it earlier would hit a null field. It reads "LabelBoldStyle" from the application
            // resources, which must exist or the lookup throws when a row is made.
            testList.ItemTemplate = new DataTemplate(() =>
            {
                // Two 30-unit rows give 60 units of content inside a 90-unit height request. Rank,
                // avatar and prize span both rows, while the name and time are stacked in the star
                // column.
                var layout = new Grid
                {
                    RowDefinitions =
                    {
                        new RowDefinition { Height = new GridLength(30) },
                        new RowDefinition { Height = new GridLength(30) }
                    },
                    Padding = 0,
                    Margin = 0,
                    BackgroundColor = Xamarin.Forms.Color.White,
                    RowSpacing = 0,
                    HeightRequest = 90,

                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = new GridLength(30) },
                        new ColumnDefinition { Width = GridLength.Auto },
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                        new ColumnDefinition { Width = GridLength.Auto },
                    },
                    Children =
                    {
                        new Label { FontSize = 13, VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.End, Margin = new Thickness(0, 0, 4, 0),
                        Style = (Style)App.Current.Resources["LabelBoldStyle"], TextColor = Color.FromRgba(9, 31, 184, 255)}.Bind(Label.TextProperty, "Position").Row(0).Column(0).RowSpan(2),

                        new Syncfusion.XForms.AvatarView.SfAvatarView {ContentType= Syncfusion.XForms.AvatarView.ContentType.Default, AvatarName="Y", InitialsType = Syncfusion.XForms.AvatarView.InitialsType.OneInitial,
                                         HeightRequest = 44, CornerRadius = new Thickness( 22), WidthRequest = 44, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center}.Column(1).RowSpan(2),
                        new Label { Text = "You", FontSize = 18, Margin = new Thickness(7, 0, 0, 0), TextColor = Color.Black, 
                        Style = (Style)App.Current.Resources["LabelBoldStyle"], VerticalOptions = LayoutOptions.End}.Row(0).Column(2),
                        new Label { VerticalOptions = LayoutOptions.Start }.Bind(Label.TextProperty, "Duration", stringFormat:"{0:ss\\.ff} seconds")
                               .TextColor(Color.FromRgba(170, 170, 170, 255)).FontSize(16).Margin(new Thickness(7,0,0,0)).Row(1).Column(2),

                        new Label { FontSize = 20, VerticalOptions = LayoutOptions.Center, Margin = new Thickness(0, 0, 20, 0),
                        Style = (Style)App.Current.Resources["LabelBoldStyle"], TextColor = Color.FromRgba(241, 90, 34, 255)}.Bind(Label.TextProperty, "RandValue", stringFormat: "{0:R#,#}").Column(3).RowSpan(2)
                    }
                };
                // Each row binds to the item's "You" property, so the Position, Duration and
                // RandValue bindings below resolve against that object, not the list item itself.
                // An item whose "You" is null leaves those labels empty.
                layout.SetBinding(BindableObject.BindingContextProperty, "You");
                layout.SetValue(UXDivers.Grial.Effects.CornerRadiusProperty, 15d);

                var frame = new Frame()
                {
                    Padding = 0,
                    BackgroundColor = Color.White,
                    CornerRadius = 20,
                    HasShadow = false,
                    BorderColor = Color.FromRgb(210, 234, 184),
                    Content = layout
                };

                // The row is wrapped in two bordered frames with the same colour and corner
                // radius; the outer one is what the template returns, so changes to the card's
                // look must be made on both.
                var viewWhiteFill = new Frame
                {
                    Padding = 0,
                    BackgroundColor = Color.White,
                    CornerRadius = 20,
                    HasShadow = false,
                    BorderColor = Color.FromRgb(210,234,184),
                    Content = frame
                };
                viewWhiteFill.Padding = new Thickness(1);
                viewWhiteFill.Margin = new Thickness(0);
                // The inner frame's padding of -1 cancels the outer frame's padding of 1, so the
                // two borders sit on top of each other instead of showing a 1-unit gap between
                // them.
                frame.Padding = new Thickness(-1);
                frame.Margin = new Thickness(0);

                return viewWhiteFill;
            });

		}
	}
}
