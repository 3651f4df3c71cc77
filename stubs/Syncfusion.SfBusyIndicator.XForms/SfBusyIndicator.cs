// Stand-in for Syncfusion.SfBusyIndicator.XForms: a spinner shown while IsBusy.
using Xamarin.Forms;

namespace Syncfusion.SfBusyIndicator.XForms
{
    public enum AnimationTypes
    {
        Box, ZoomingTarget
    }

    public class SfBusyIndicator : ContentView
    {
        public static readonly BindableProperty IsBusyProperty = BindableProperty.Create(nameof(IsBusy), typeof(bool), typeof(SfBusyIndicator), false, propertyChanged: (b, o, n) => ((SfBusyIndicator)b).Update());
        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(SfBusyIndicator), Color.Default, propertyChanged: (b, o, n) => ((SfBusyIndicator)b).Update());
        readonly ActivityIndicator spinner = new ActivityIndicator { HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center };
        double boxWidth = -1, boxHeight = -1;

        public SfBusyIndicator()
        {
            Content = spinner;
            Update();
        }

        public bool IsBusy { get => (bool)GetValue(IsBusyProperty); set => SetValue(IsBusyProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        public AnimationTypes AnimationType { get; set; }
        public double ViewBoxWidth { get => boxWidth; set { boxWidth = value; Update(); } }
        public double ViewBoxHeight { get => boxHeight; set { boxHeight = value; Update(); } }

        void Update()
        {
            IsVisible = spinner.IsRunning = IsBusy;
            spinner.Color = TextColor;
            spinner.WidthRequest = boxWidth;
            spinner.HeightRequest = boxHeight;
        }
    }
}
