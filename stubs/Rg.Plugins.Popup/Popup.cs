// Stand-in for Rg.Plugins.Popup: popup pages shown through the app's modal navigation.
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
        public static readonly BindableProperty CloseWhenBackgroundIsClickedProperty = BindableProperty.Create(nameof(CloseWhenBackgroundIsClicked), typeof(bool), typeof(PopupPage), true);

        public bool CloseWhenBackgroundIsClicked { get => (bool)GetValue(CloseWhenBackgroundIsClickedProperty); set => SetValue(CloseWhenBackgroundIsClickedProperty, value); }
    }
}

namespace Rg.Plugins.Popup.Services
{
    public interface IPopupNavigation
    {
        IReadOnlyList<PopupPage> PopupStack { get; }
        Task PushAsync(PopupPage page, bool animate = true);
        Task PopAsync(bool animate = true);
    }

    public static class PopupNavigation
    {
        public static IPopupNavigation Instance { get; } = new Navigation();

        class Navigation : IPopupNavigation
        {
            readonly List<PopupPage> stack = new List<PopupPage>();

            public IReadOnlyList<PopupPage> PopupStack => stack;

            public async Task PushAsync(PopupPage page, bool animate = true)
            {
                // Unlike the real plugin, which draws popups on a layer of its own, this stub puts
                // them on the main page's modal stack.
                await Application.Current.MainPage.Navigation.PushModalAsync(page, animate);
                stack.Add(page);
            }

            public async Task PopAsync(bool animate = true)
            {
                if (stack.Count == 0)
                    throw new System.IndexOutOfRangeException("No Page in PopupStack");
                stack.RemoveAt(stack.Count - 1);
                await Application.Current.MainPage.Navigation.PopModalAsync(animate);
            }
        }
    }
}
