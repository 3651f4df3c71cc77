// Stand-in for Syncfusion.SfListView.XForms: lays out ItemsSource through ItemTemplate in a StackLayout, sorted by DataSource.
using System.Collections;
using System.Collections.Specialized;
using System.Linq;
using Syncfusion.DataSource;
using Xamarin.Forms;

namespace Syncfusion.ListView.XForms
{
    public enum Orientation
    {
        Vertical, Horizontal
    }

    public enum SelectionMode
    {
        None, Single, Multiple
    }

    public enum AutoFitMode
    {
        None, Height
    }

    public class ListViewStyle
    {
        public Color BackgroundColor { get; set; } = Color.Default;
    }

    public class SfListView : ContentView
    {
        public static readonly BindableProperty ItemsSourceProperty = Create(nameof(ItemsSource), typeof(IEnumerable), null, (l, o, n) =>
        {
            if (o is INotifyCollectionChanged oc)
                oc.CollectionChanged -= l.OnCollectionChanged;
            if (n is INotifyCollectionChanged nc)
                nc.CollectionChanged += l.OnCollectionChanged;
        });
        public static readonly BindableProperty ItemTemplateProperty = Create(nameof(ItemTemplate), typeof(DataTemplate), null);
        public static readonly BindableProperty HeaderTemplateProperty = Create(nameof(HeaderTemplate), typeof(DataTemplate), null);
        public static readonly BindableProperty HeaderSizeProperty = Create(nameof(HeaderSize), typeof(double), 0d);
        public static readonly BindableProperty ItemSizeProperty = Create(nameof(ItemSize), typeof(double), 48d);
        readonly ScrollView scroll = new ScrollView();
        readonly StackLayout root = new StackLayout { Spacing = 0 };
        readonly StackLayout items = new StackLayout { Spacing = 0 };
        DataSource.DataSource dataSource;
        ListViewStyle style;
        Orientation orientation;

        public SfListView()
        {
            scroll.Content = root;
            Content = scroll;
            Rebuild();
        }

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
        public DataTemplate HeaderTemplate { get => (DataTemplate)GetValue(HeaderTemplateProperty); set => SetValue(HeaderTemplateProperty, value); }
        public double HeaderSize { get => (double)GetValue(HeaderSizeProperty); set => SetValue(HeaderSizeProperty, value); }
        public double ItemSize { get => (double)GetValue(ItemSizeProperty); set => SetValue(ItemSizeProperty, value); }
        public AutoFitMode AutoFitMode { get; set; }
        public SelectionMode SelectionMode { get; set; } = SelectionMode.Single;
        public bool IsStickyHeader { get; set; }
        public bool IsScrollingEnabled { get => scroll.InputTransparent == false; set => scroll.InputTransparent = !value; }
        public bool IsScrollBarVisible { get => scroll.VerticalScrollBarVisibility != ScrollBarVisibility.Never; set => scroll.VerticalScrollBarVisibility = scroll.HorizontalScrollBarVisibility = value ? ScrollBarVisibility.Default : ScrollBarVisibility.Never; }
        public double RowSpacing { get => items.Spacing; set => items.Spacing = value; }
        public Thickness ItemSpacing { get; set; }

        public Orientation Orientation
        {
            get => orientation;
            set
            {
                orientation = value;
                scroll.Orientation = value == Orientation.Vertical ? ScrollOrientation.Vertical : ScrollOrientation.Horizontal;
                root.Orientation = items.Orientation = value == Orientation.Vertical ? StackOrientation.Vertical : StackOrientation.Horizontal;
                Rebuild();
            }
        }

        public DataSource.DataSource DataSource
        {
            get => dataSource;
            set
            {
                if (dataSource != null)
                    dataSource.SortDescriptors.CollectionChanged -= OnCollectionChanged;
                dataSource = value;
                if (value != null)
                    value.SortDescriptors.CollectionChanged += OnCollectionChanged;
                Rebuild();
            }
        }

        public new ListViewStyle Style
        {
            get => style;
            set
            {
                style = value;
                if (value != null)
                    BackgroundColor = value.BackgroundColor;
            }
        }

        static BindableProperty Create(string name, System.Type type, object value, System.Action<SfListView, object, object> changed = null) =>
            BindableProperty.Create(name, type, typeof(SfListView), value, propertyChanged: (b, o, n) =>
            {
                changed?.Invoke((SfListView)b, o, n);
                ((SfListView)b).Rebuild();
            });

        void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => Rebuild();

        void Rebuild()
        {
            root.Children.Clear();
            items.Children.Clear();
            bool vertical = orientation == Orientation.Vertical;
            if (HeaderTemplate != null && HeaderSize > 0 && HeaderTemplate.CreateContent() is View header)
            {
                if (vertical)
                    header.HeightRequest = HeaderSize;
                else
                    header.WidthRequest = HeaderSize;
                root.Children.Add(header);
            }
            root.Children.Add(items);
            if (ItemsSource == null || ItemTemplate == null)
                return;
            var list = ItemsSource.Cast<object>();
            IOrderedEnumerable<object> sorted = null;
            foreach (var d in dataSource?.SortDescriptors ?? Enumerable.Empty<SortDescriptor>())
            {
                object Key(object item) => item?.GetType().GetProperty(d.PropertyName)?.GetValue(item);
                bool down = d.Direction == ListSortDirection.Descending;
                sorted = sorted == null ? (down ? list.OrderByDescending(Key) : list.OrderBy(Key)) : (down ? sorted.ThenByDescending(Key) : sorted.ThenBy(Key));
            }
            foreach (var item in sorted ?? list)
            {
                var content = ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, this).CreateContent() : ItemTemplate.CreateContent();
                var view = content as View ?? (content as ViewCell)?.View;
                if (view == null)
                    continue;
                view.BindingContext = item;
                if (ItemSpacing != default(Thickness))
                    view.Margin = ItemSpacing;
                if (AutoFitMode == AutoFitMode.None)
                {
                    if (vertical)
                        view.HeightRequest = ItemSize;
                    else
                        view.WidthRequest = ItemSize;
                }
                items.Children.Add(view);
            }
        }
    }
}
