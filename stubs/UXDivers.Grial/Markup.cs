// Stand-in for UXDivers.Grial: Translate and OnOrientation* markup extensions.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

[assembly: XmlnsDefinition("http://uxdivers.com/grial", "UXDivers.Grial")]

namespace UXDivers.Grial
{
    [ContentProperty(nameof(Key))]
    public class TranslateExtension : IMarkupExtension<Binding>
    {
        public string Key { get; set; }

        public Binding ProvideValue(IServiceProvider serviceProvider)
        {
            return new Binding(".", source: Translate(Key));
        }

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);

        static string Translate(string key)
        {
            object res = null;
            if (key == null || Application.Current?.Resources?.TryGetValue("DefaultStringResources", out res) != true || res == null)
                return key;
            var prop = res.GetType().GetProperty("ResourceManager", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static);
            return (prop?.GetValue(null) as ResourceManager)?.GetString(key, CultureInfo.CurrentUICulture) ?? key;
        }
    }

    public abstract class OnOrientation<T> : IMarkupExtension<Binding>, IValueConverter
    {
        readonly Dictionary<string, T> values = new Dictionary<string, T>();

        public T Default { get => Get(nameof(Default)); set => values[nameof(Default)] = value; }
        public T Portrait { get => Get(nameof(Portrait)); set => values[nameof(Portrait)] = value; }
        public T Landscape { get => Get(nameof(Landscape)); set => values[nameof(Landscape)] = value; }
        public T PortraitPhone { get => Get(nameof(PortraitPhone)); set => values[nameof(PortraitPhone)] = value; }
        public T LandscapePhone { get => Get(nameof(LandscapePhone)); set => values[nameof(LandscapePhone)] = value; }
        public T PortraitTablet { get => Get(nameof(PortraitTablet)); set => values[nameof(PortraitTablet)] = value; }
        public T LandscapeTablet { get => Get(nameof(LandscapeTablet)); set => values[nameof(LandscapeTablet)] = value; }

        T Get(string key) => values.TryGetValue(key, out var v) ? v : default(T);

        public Binding ProvideValue(IServiceProvider serviceProvider)
        {
            var target = serviceProvider?.GetService(typeof(IProvideValueTarget)) as IProvideValueTarget;
            OrientationState.Instance.Attach();
            // Unset values keep the target property's default (e.g. WidthRequest -1).
            var fallback = (target?.TargetProperty as BindableProperty)?.DefaultValue;
            return new Binding(nameof(OrientationState.IsLandscape), converter: this, converterParameter: fallback, source: OrientationState.Instance);
        }

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);

        object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var side = value is bool landscape && landscape ? "Landscape" : "Portrait";
            object result = parameter ?? default(T);
            foreach (var key in new[] { side + (Device.Idiom == TargetIdiom.Tablet ? "Tablet" : "Phone"), side, nameof(Default) })
            {
                if (values.TryGetValue(key, out var v))
                {
                    result = v;
                    break;
                }
            }
            if (targetType == typeof(GridLength) && result is double d)
                return new GridLength(d);
            return result;
        }

        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }

    public class OnOrientationDouble : OnOrientation<double> { }

    public class OnOrientationBool : OnOrientation<bool> { }

    public class OnOrientationThickness : OnOrientation<Thickness> { }

    public class OnOrientationLayoutOptions : OnOrientation<LayoutOptions> { }

    sealed class OrientationState : INotifyPropertyChanged
    {
        public static readonly OrientationState Instance = new OrientationState();
        Application app;
        Page page;

        public bool IsLandscape { get; private set; }

        public event PropertyChangedEventHandler PropertyChanged;

        public void Attach()
        {
            if (Application.Current == app)
                return;
            if (app != null)
                app.PropertyChanged -= OnAppChanged;
            app = Application.Current;
            if (app != null)
                app.PropertyChanged += OnAppChanged;
            Track();
        }

        void OnAppChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Application.MainPage))
                Track();
        }

        void Track()
        {
            if (page != null)
                page.SizeChanged -= Update;
            page = app?.MainPage;
            if (page != null)
                page.SizeChanged += Update;
            Update(null, EventArgs.Empty);
        }

        void Update(object sender, EventArgs e)
        {
            var landscape = page != null && page.Width > page.Height;
            if (landscape == IsLandscape)
                return;
            IsLandscape = landscape;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsLandscape)));
        }
    }
}
