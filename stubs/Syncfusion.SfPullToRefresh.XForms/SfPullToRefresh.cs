// Stand-in for Syncfusion.SfPullToRefresh.XForms: shows PullableContent; Pull() plays the pull gesture.
using System;
using Xamarin.Forms;

namespace Syncfusion.SfPullToRefresh.XForms
{
    [ContentProperty(nameof(PullableContent))]
    public class SfPullToRefresh : ContentView
    {
        public static readonly BindableProperty IsRefreshingProperty = BindableProperty.Create(nameof(IsRefreshing), typeof(bool), typeof(SfPullToRefresh), false, BindingMode.TwoWay);

        public event EventHandler Refreshing;

        public bool IsRefreshing { get => (bool)GetValue(IsRefreshingProperty); set => SetValue(IsRefreshingProperty, value); }
        public View PullableContent { get => Content; set => Content = value; }
        public double PullingThreshold { get; set; } = 200;
        public double RefreshContentHeight { get; set; } = 48;
        public double RefreshContentWidth { get; set; } = 48;
        public double RefreshContentThreshold { get; set; } = 48;

        public void Pull()
        {
            IsRefreshing = true;
            Refreshing?.Invoke(this, EventArgs.Empty);
        }
    }
}
