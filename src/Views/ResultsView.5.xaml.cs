using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FFImageLoading;
using FFImageLoading.Transformations;
using Syncfusion.XForms.AvatarView;

namespace Expand.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ResultsView : ContentView
    {
        public ResultsView()
        {
            InitializeComponent();
        }

        private DataTemplate CreateResultItemTemplate()
        {
            // The factory runs once per row, so each item gets its own Grid and views.
            return new DataTemplate(() =>
            {
                var grid = new Grid
                {
                    RowSpacing = 0,
                    Margin = new Thickness(0),
                    Padding = new Thickness(0),
                    BackgroundColor = Color.White
                };
                // The two 30-unit rows give a 60-unit row height. Items spanning both rows are
                // centred across the whole height.
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(30) });
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(30) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(29) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                // The star column takes the leftover width, so a long name truncates instead of
                // pushing the prize off screen.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

                var positionLabel = new Label
                {
                    FontSize = 13,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.End,
                    Margin = new Thickness(0, 0, 4, 0),
                    Style = FindStyle("LabelBoldStyle"),
                    TextColor = Color.FromHex("#091FB8")
                };
                positionLabel.SetBinding(Label.TextProperty, "Position");
                Grid.SetRowSpan(positionLabel, 2);
                Grid.SetColumn(positionLabel, 0);
                grid.Children.Add(positionLabel);

                // A corner radius of 22 is half of the 44 size, which makes the badge a circle.
                var avatar = new SfAvatarView
                {
                    ContentType = ContentType.Initials,
                    CornerRadius = new Thickness(22),
                    InitialsType = InitialsType.DoubleCharacter,
                    HeightRequest = 44,
                    WidthRequest = 44,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center
                };
                avatar.SetBinding(SfAvatarView.AvatarNameProperty, "Name");
                Grid.SetRowSpan(avatar, 2);
                Grid.SetColumn(avatar, 1);
                grid.Children.Add(avatar);

                // The name is bottom-aligned in row 0 and the duration top-aligned in row 1, so
                // the two lines sit together at the middle.
                var nameLabel = new Label
                {
                    LineBreakMode = LineBreakMode.TailTruncation,
                    FontSize = 18,
                    Margin = new Thickness(7, 0, 0, 0),
                    TextColor = Color.Black,
                    Style = FindStyle("LabelBoldStyle"),
                    VerticalOptions = LayoutOptions.End
                };
                nameLabel.SetBinding(Label.TextProperty, "Name");
                Grid.SetRow(nameLabel, 0);
                Grid.SetColumn(nameLabel, 2);
                grid.Children.Add(nameLabel);

                var durationLabel = new Label
                {
                    FontSize = 16,
                    Margin = new Thickness(7, 0, 0, 0),
                    VerticalOptions = LayoutOptions.Start,
                    TextColor = Color.FromHex("#AAAAAA")
                };
                // For a TimeSpan this shows only the seconds part plus hundredths, with the dot
                // escaped as a literal. Minutes are dropped, so 1:05.25 shows as "05.25 seconds".
                durationLabel.SetBinding(Label.TextProperty, "Duration", stringFormat: "{0:ss\\.ff} seconds");
                Grid.SetRow(durationLabel, 1);
                Grid.SetColumn(durationLabel, 2);
                grid.Children.Add(durationLabel);

                var randLabel = new Label
                {
                    FontSize = 20,
                    VerticalOptions = LayoutOptions.Center,
                    Margin = new Thickness(0, 0, 20, 0),
                    TextColor = Color.FromHex("#F15A22"),
                    Style = FindStyle("LabelBoldStyle")
                };
                // "R" is a literal prefix and "#,#" adds group separators with no decimals, so
                // 12500 shows as "R12,500" and fractions are rounded off. Zero prints as just "R",
                // because "#" drops zero digits.
                randLabel.SetBinding(Label.TextProperty, "RandValue", stringFormat: "{0:R#,#}");
                Grid.SetRowSpan(randLabel, 2);
                Grid.SetColumn(randLabel, 3);
                grid.Children.Add(randLabel);

                return grid;
            });
        }

        /// <summary>
        /// Looks in this view's resources first, so a local style overrides an application one.
        /// Returns null when the key is absent or not a Style, which leaves the label with its
        /// default style.
        /// </summary>
        private Style FindStyle(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var localValue))
                return localValue as Style;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out var appValue))
                return appValue as Style;
            return null;
        }
    }
}
