// Stand-in for Sharpnado.Shadows: a content host carrying its shades (no renderer draws them here).
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Sharpnado.Shades
{
    public static class Initializer
    {
        public static void Initialize(bool loggerEnable, bool debugLogEnable, object filter)
        {
        }
    }

    public class Shade
    {
        public Color Color { get; set; } = Color.Black;
        public Point Offset { get; set; }
        public double Opacity { get; set; } = 0.24;
        public double BlurRadius { get; set; } = 12;
    }

    public class Shadows : ContentView
    {
        public static readonly BindableProperty CornerRadiusProperty = BindableProperty.Create(nameof(CornerRadius), typeof(int), typeof(Shadows), 0);
        public static readonly BindableProperty ShadesProperty = BindableProperty.Create(nameof(Shades), typeof(IEnumerable<Shade>), typeof(Shadows), null);

        public int CornerRadius { get => (int)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }
        public IEnumerable<Shade> Shades { get => (IEnumerable<Shade>)GetValue(ShadesProperty); set => SetValue(ShadesProperty, value); }
    }

    public class SingleShade : Shade, IMarkupExtension<IEnumerable<Shade>>
    {
        public IEnumerable<Shade> ProvideValue(System.IServiceProvider serviceProvider) =>
            new[] { new Shade { Color = Color, Offset = Offset, Opacity = Opacity, BlurRadius = BlurRadius } };

        object IMarkupExtension.ProvideValue(System.IServiceProvider serviceProvider) => ProvideValue(serviceProvider);
    }
}
