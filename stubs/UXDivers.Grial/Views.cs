// Stand-in for UXDivers.Grial: Repeater and TabControl views.
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using Xamarin.Forms;

namespace UXDivers.Grial
{
    // A scroll holding one view per item of ItemsSource, made from ItemTemplate.
    public class Repeater : ScrollView
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(Repeater), null, propertyChanged: SourceChanged);
        public static readonly BindableProperty ItemTemplateProperty =
            BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(Repeater), null, propertyChanged: Changed);
        public static readonly BindableProperty ItemSizeProperty =
            BindableProperty.Create(nameof(ItemSize), typeof(double), typeof(Repeater), -1d, propertyChanged: Changed);
        public static readonly BindableProperty SpacingProperty =
            BindableProperty.Create(nameof(Spacing), typeof(double), typeof(Repeater), 0d, propertyChanged: Changed);
        public static readonly BindableProperty ScrollBarVisibilityProperty =
            BindableProperty.Create(nameof(ScrollBarVisibility), typeof(ScrollBarVisibility), typeof(Repeater), ScrollBarVisibility.Default, propertyChanged: Changed);
        readonly StackLayout stack = new StackLayout();

        public Repeater()
        {
            Orientation = ScrollOrientation.Horizontal;
            Content = stack;
        }

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public DataTemplate ItemTemplate
        {
            get => (DataTemplate)GetValue(ItemTemplateProperty);
            set => SetValue(ItemTemplateProperty, value);
        }

        public double ItemSize
        {
            get => (double)GetValue(ItemSizeProperty);
            set => SetValue(ItemSizeProperty, value);
        }

        public double Spacing
        {
            get => (double)GetValue(SpacingProperty);
            set => SetValue(SpacingProperty, value);
        }

        public ScrollBarVisibility ScrollBarVisibility
        {
            get => (ScrollBarVisibility)GetValue(ScrollBarVisibilityProperty);
            set => SetValue(ScrollBarVisibilityProperty, value);
        }

        static void SourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var repeater = (Repeater)bindable;
            if (oldValue is INotifyCollectionChanged oldItems)
                oldItems.CollectionChanged -= repeater.OnCollectionChanged;
            if (newValue is INotifyCollectionChanged newItems)
                newItems.CollectionChanged += repeater.OnCollectionChanged;
            repeater.Build();
        }

        static void Changed(BindableObject bindable, object oldValue, object newValue) => ((Repeater)bindable).Build();

        void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => Build();

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == OrientationProperty.PropertyName)
                Build();
        }

        void Build()
        {
            var horizontal = Orientation != ScrollOrientation.Vertical;
            stack.Orientation = horizontal ? StackOrientation.Horizontal : StackOrientation.Vertical;
            stack.Spacing = Spacing;
            HorizontalScrollBarVisibility = VerticalScrollBarVisibility = ScrollBarVisibility;
            stack.Children.Clear();
            if (ItemsSource == null || ItemTemplate == null)
                return;
            foreach (var item in ItemsSource)
            {
                var template = ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, this) : ItemTemplate;
                var content = template?.CreateContent();
                var view = content is ViewCell cell ? cell.View : content as View;
                if (view == null)
                    continue;
                view.BindingContext = item;
                if (ItemSize >= 0)
                {
                    if (horizontal)
                        view.WidthRequest = ItemSize;
                    else
                        view.HeightRequest = ItemSize;
                }
                stack.Children.Add(view);
            }
        }
    }

    public class TabItem : ContentView
    {
        // A tab sits in the TabControl's page grid, inside its root grid.
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(TabItem), null, propertyChanged: (b, o, n) => (((TabItem)b).Parent?.Parent?.Parent as TabControl)?.Refresh());

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }
    }

    // A strip of tab headers above the selected tab's content; tapping a header selects its tab.
    [ContentProperty(nameof(TabItems))]
    public class TabControl : ContentView
    {
        public static readonly BindableProperty SelectedIndexProperty =
            BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(TabControl), 0, BindingMode.TwoWay, propertyChanged: (b, o, n) => ((TabControl)b).Refresh());
        public static readonly BindableProperty TabStripBackgroundColorProperty =
            BindableProperty.Create(nameof(TabStripBackgroundColor), typeof(Color), typeof(TabControl), Color.Default, propertyChanged: (b, o, n) => ((TabControl)b).Refresh());
        readonly Grid strip = new Grid { ColumnSpacing = 0, RowSpacing = 0 };
        readonly Grid pages = new Grid();

        public TabControl()
        {
            var root = new Grid { RowSpacing = 0, RowDefinitions = { new RowDefinition { Height = GridLength.Auto }, new RowDefinition() } };
            Grid.SetRow(pages, 1);
            root.Children.Add(strip);
            root.Children.Add(pages);
            Content = root;
            TabItems.CollectionChanged += (s, e) => Refresh();
        }

        public ObservableCollection<TabItem> TabItems { get; } = new ObservableCollection<TabItem>();

        public int SelectedIndex
        {
            get => (int)GetValue(SelectedIndexProperty);
            set => SetValue(SelectedIndexProperty, value);
        }

        public Color TabStripBackgroundColor
        {
            get => (Color)GetValue(TabStripBackgroundColorProperty);
            set => SetValue(TabStripBackgroundColorProperty, value);
        }

        internal void Refresh()
        {
            foreach (var item in pages.Children.OfType<TabItem>().Except(TabItems).ToList())
                pages.Children.Remove(item);
            strip.Children.Clear();
            strip.ColumnDefinitions.Clear();
            strip.BackgroundColor = TabStripBackgroundColor;
            strip.HeightRequest = 48;
            for (var i = 0; i < TabItems.Count; i++)
            {
                var item = TabItems[i];
                var selected = i == SelectedIndex;
                if (item.Parent != pages)
                    pages.Children.Add(item);
                item.IsVisible = selected;
                var header = new Grid { RowSpacing = 0 };
                header.Children.Add(new Label
                {
                    Text = item.Text,
                    TextColor = selected ? Color.Black : Color.Gray,
                    FontSize = 14,
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.Center
                });
                if (selected)
                    header.Children.Add(new BoxView { Color = Color.Accent, HeightRequest = 2, VerticalOptions = LayoutOptions.End });
                var index = i;
                header.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => SelectedIndex = index) });
                strip.ColumnDefinitions.Add(new ColumnDefinition());
                Grid.SetColumn(header, i);
                strip.Children.Add(header);
            }
        }
    }
}
