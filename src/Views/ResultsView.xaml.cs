/*
 * Builds a leaderboard-style results list whose row and header layouts are made in code instead of
 * XAML. The constructor sets an optional view model as the binding context, creates the XAML
 * controls, then assigns a ranked-row template and a header template that shows the player's own
 * entry. The header is dropped if the view model has no "You" entry when the view is built. A
 * pull-to-refresh handler checks connectivity, reloads the view model's data with busy and
 * refreshing flags set around the load, and shows an alert if the load fails.
 */
using System;
using Expand.Util;
using Expand.ViewModels;
using FFImageLoading;
using FFImageLoading.Transformations;
using Syncfusion.SfPullToRefresh.XForms;
using Syncfusion.XForms.AvatarView;
using Xamarin.Forms;
using Xamarin.Forms.Markup;
using Xamarin.Forms.Xaml;

namespace Expand.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ResultsView : ContentView
    {
        /// <summary>
        /// Assigned from listView near the end of the constructor, whether or not a view model is
        /// present, so it is null only while the constructor is still running.
        /// </summary>
        internal Syncfusion.ListView.XForms.SfListView SfListView;
        /// <summary>
        /// Passing null leaves BindingContext unset here, so the view model check at the end of the
        /// constructor finds nothing unless a context is already present.
        /// </summary>
        public ResultsView() : this(null)
        {
        }

        public ResultsView(ResultsViewModel viewmodel)
        {
            // Only a non-null view model replaces the binding context; a null argument never
            // clears an existing one.
            if (viewmodel != null)
                this.BindingContext = viewmodel;
            // The context is set before this call, so bindings created in XAML already see the
            // view model when they are built.
            InitializeComponent();

            // The ranked rows come from CreateResultItemTemplate; the header shows the player's
            // own row.
            listView.ItemTemplate = CreateResultItemTemplate();
            // The player's own row is the list header, built in code once InitializeComponent has
            // created listView; setting it earlier would hit a null field. It reads "LabelBoldStyle" from the application
            // resources, which must exist or the lookup throws when a row is made.
            listView.HeaderTemplate = new DataTemplate(() =>
            {
                // Two 30-unit rows and four columns: position (30 wide), avatar (auto), name over
                // duration (star, takes the remaining width) and value (auto); position, avatar
                // and value span both rows.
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
                // The header binds to the view model's "You" property, so the Position, Duration and
                // RandValue bindings resolve against the player's own row; a null "You" leaves those
                // labels empty.
                layout.SetBinding(BindableObject.BindingContextProperty, "You");
                // Sets the Grial corner-radius attached property on the grid itself, separate from
                // the corner radius of the frames that wrap it.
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

                // A second frame with the same border colour wraps the first, and the header
                // returns this outer frame.
                var viewWhiteFill = new Frame
                {
                    Padding = 0,
                    BackgroundColor = Color.White,
                    CornerRadius = 20,
                    HasShadow = false,
                    BorderColor = Color.FromRgb(210,234,184),
                    Content = frame
                };
                // These four assignments replace the zero paddings set in the initializers above.
                viewWhiteFill.Padding = new Thickness(1);
                viewWhiteFill.Margin = new Thickness(0);
                // The inner frame's -1 padding cancels the outer frame's 1-unit padding, so the
                // grid sits where it would with no padding at all.
                frame.Padding = new Thickness(-1);
                frame.Margin = new Thickness(0);

                return viewWhiteFill;
            });

            // Reads BindingContext back instead of using the parameter, so this also works when
            // the context was set before this point.
            var viewModel = BindingContext as ResultsViewModel;
            SfListView = listView;
            if (viewModel != null)
            {
                // The check runs once, so the header stays removed even if "You" is filled in
                // later.
                if (viewModel.You is null)
                {
                    // Setting the size to zero keeps the list from reserving empty header space.
                    listView.HeaderSize = 0;
                    listView.HeaderTemplate = null;
                }

                // The indexer throws if "ListStyle" is missing; if the entry is not a
                // ListViewStyle, `as` yields null.
                SfListView.Style = ((Application.Current.Resources)["ListStyle"] as Syncfusion.ListView.XForms.ListViewStyle);
            }
        }

        async void pullToRefresh_Refreshing(object sender, EventArgs e)
        {
            var viewModel = BindingContext as ResultsViewModel;
            if (viewModel is null)
            {
                return;
            }

            // Offline, no reload runs, so the spinner is cleared here.
            if (!await Utils.InternetChecker())
            {
                pullEmpty.IsRefreshing = false;
                return;
            }

            // Both flags are set before the load, and the finally block clears them whether the
            // load succeeds or throws.
            viewModel.IsBusy = true;
            pullEmpty.IsRefreshing = true;
            try
            {
                await viewModel.LoadData();
            }
            catch (Exception e1)
            {
                var failure = e1.Message;
                // The alert is awaited inside the catch block, so the finally block runs only
                // after the user dismisses it. Until then the spinner and IsBusy stay on.
                await Application.Current.MainPage.DisplayAlert("Error", "Error fetching results. " + failure, "Ok");
            }
            finally
            {
                pullEmpty.IsRefreshing = false;
                viewModel.IsBusy = false;
            }
        }

        /// <summary>
        /// Matches the header's layout but binds the avatar and name to "Name". It resolves styles
        /// through FindStyle, which returns null instead of throwing when a key is missing.
        /// </summary>
        private DataTemplate CreateResultItemTemplate()
        {
            return new DataTemplate(() =>
            {
                // The first column is 29 units wide here and 30 in the header, so the rows and the
                // header are not exactly aligned.
                var grid = new Grid
                {
                    RowSpacing = 0,
                    Margin = new Thickness(0),
                    Padding = new Thickness(0),
                    BackgroundColor = Color.White
                };
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(30) });
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(30) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(29) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

                // The hex colours here are the same RGBA values the header uses for position,
                // duration and value text.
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

                // The avatar shows two-character initials taken from each row's Name; the header
                // avatar uses the fixed name "Y" instead.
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

                // Tail truncation keeps a long name on one line, ending in an ellipsis, so it
                // doesn't spill into the duration row below.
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
                // The custom format keeps only seconds and hundredths, so a duration of 1 min 5.27
                // s would display as "05.27 seconds".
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
                // In this custom format "R" is a literal and "#,#" adds group separators: 12345
                // becomes "R12,345", and 0 becomes just "R" because "#" prints no digit for zero.
                randLabel.SetBinding(Label.TextProperty, "RandValue", stringFormat: "{0:R#,#}");
                Grid.SetRowSpan(randLabel, 2);
                Grid.SetColumn(randLabel, 3);
                grid.Children.Add(randLabel);

                return grid;
            });
        }

        /// <summary>
        /// Looks in this view's own Resources first, then in the application's. It returns null
        /// when neither has the key or the value is not a Style, and a null Style leaves the label
        /// with default styling.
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
