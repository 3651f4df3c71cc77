using System;
using System.Globalization;
using Xamarin.Forms;

namespace Expand.Helpers.Converters
{
    // The list header holds the player's own row: no row, no header.
    public class HeaderSizeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value == null ? 0d : 90d;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
