// Stand-in for the C# markup helpers of Xamarin.Forms 4.x (Xamarin.Forms.Markup), dropped from 5.0.
namespace Xamarin.Forms.Markup
{
    public static class ViewExtensions
    {
        public static T Bind<T>(this T view, BindableProperty property, string path = ".", BindingMode mode = BindingMode.Default, IValueConverter converter = null,
            object converterParameter = null, string stringFormat = null, object source = null) where T : BindableObject
        {
            view.SetBinding(property, new Binding(path, mode, converter, converterParameter, stringFormat, source));
            return view;
        }

        public static T Row<T>(this T view, int row) where T : BindableObject
        {
            Grid.SetRow(view, row);
            return view;
        }

        public static T Column<T>(this T view, int column) where T : BindableObject
        {
            Grid.SetColumn(view, column);
            return view;
        }

        public static T RowSpan<T>(this T view, int span) where T : BindableObject
        {
            Grid.SetRowSpan(view, span);
            return view;
        }

        public static T Margin<T>(this T view, Thickness margin) where T : View
        {
            view.Margin = margin;
            return view;
        }

        public static T TextColor<T>(this T label, Color color) where T : Label
        {
            label.TextColor = color;
            return label;
        }

        public static T FontSize<T>(this T label, double size) where T : Label
        {
            label.FontSize = size;
            return label;
        }
    }
}
