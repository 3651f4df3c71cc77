// Stand-in for Syncfusion.Core.XForms SfAvatarView: shows the initials of AvatarName in a Label.
using System.Linq;
using Xamarin.Forms;

namespace Syncfusion.XForms.AvatarView
{
    public enum ContentType
    {
        Default, Initials
    }

    public enum InitialsType
    {
        OneInitial, DoubleCharacter
    }

    public class SfAvatarView : ContentView
    {
        public static readonly BindableProperty AvatarNameProperty = Create(nameof(AvatarName), typeof(string), null);
        public static readonly BindableProperty ContentTypeProperty = Create(nameof(ContentType), typeof(ContentType), ContentType.Default);
        public static readonly BindableProperty InitialsTypeProperty = Create(nameof(InitialsType), typeof(InitialsType), InitialsType.OneInitial);
        public static readonly BindableProperty CornerRadiusProperty = BindableProperty.Create(nameof(CornerRadius), typeof(Thickness), typeof(SfAvatarView), default(Thickness));
        readonly Label label = new Label { HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center, HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center };

        public SfAvatarView()
        {
            Content = label;
        }

        public string AvatarName { get => (string)GetValue(AvatarNameProperty); set => SetValue(AvatarNameProperty, value); }
        public ContentType ContentType { get => (ContentType)GetValue(ContentTypeProperty); set => SetValue(ContentTypeProperty, value); }
        public InitialsType InitialsType { get => (InitialsType)GetValue(InitialsTypeProperty); set => SetValue(InitialsTypeProperty, value); }
        public Thickness CornerRadius { get => (Thickness)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }

        static BindableProperty Create(string name, System.Type type, object value) =>
            BindableProperty.Create(name, type, typeof(SfAvatarView), value, propertyChanged: (b, o, n) => ((SfAvatarView)b).Update());

        void Update()
        {
            var words = (AvatarName ?? "").Split(new[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries);
            string initials = words.Length == 0 ? "" : InitialsType == InitialsType.OneInitial ? words[0].Substring(0, 1)
                : words.Length > 1 ? string.Concat(words.Take(2).Select(w => w[0])) : words[0].Substring(0, System.Math.Min(2, words[0].Length));
            label.Text = ContentType == ContentType.Initials ? initials.ToUpperInvariant() : null;
        }
    }
}
