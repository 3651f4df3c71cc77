using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Expand
{
    public static class SamplesCatalog
    {
        public class SampleEntry
        {
            public string Name { get; set; }
            public Func<Task> Open { get; set; }
        }

        public static List<SampleEntry> Samples { get; } = new List<SampleEntry>();

        // Only registers how to open each sample; no page is created until it is opened.
        public static void Initialize()
        {
            if (Samples.Count > 0)
                return;

            Add("ThemeOverviewPage", () => Push(new ThemeOverviewPage()));
            Add("ResponsiveHelpersPage", () => Push(new ResponsiveHelpersPage()));
            Add("CustomSettingsPage", () => Push(new CustomSettingsPage()));
            Add("IrregularDialog", () => PopupNavigation.Instance.PushAsync(new IrregularDialog()));
            Add("WalkthroughGradientStepTemplate", () => Push(CreateWalkthroughStepPage()));
        }

        public static Task Open(string name)
        {
            var entry = Samples.FirstOrDefault(s => string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase));
            if (entry == null)
                throw new ArgumentException($"No sample named {name}", nameof(name));
            return entry.Open();
        }

        private static void Add(string name, Func<Task> open)
        {
            Samples.Add(new SampleEntry { Name = name, Open = open });
        }

        // Pushes onto the flyout's detail when the app shows one, else onto the main page.
        private static Task Push(Page page)
        {
            var current = Application.Current.MainPage;
            if (current is FlyoutPage flyout && flyout.Detail != null)
                current = flyout.Detail;
            return current.Navigation.PushAsync(page);
        }

        // The step runs its reset storyboard once built and its entry storyboard each time the page
        // shows; its button and close icon pop the page.
        private static Page CreateWalkthroughStepPage()
        {
            var step = new WalkthroughGradientStepTemplate
            {
                StepBackgroundImage = ImageSource.FromUri(new Uri("https://cdn.example/v3.0/walkthroughImage_1.jpg")),
                Header = "Spot the brand",
                Text = "Watch the clip, type the brand you saw and answer one question to win.",
                ButtonText = "Got it"
            };
            var page = new ContentPage { Content = step };
            var close = new Command(async () => await page.Navigation.PopAsync());
            step.BindingContext = new { MoveNextCommand = close, CloseCommand = close };
            page.Appearing += (sender, e) => step.OnItemAppearing();
            page.Disappearing += (sender, e) => step.OnItemDisappearing();
            step.OnItemInitialized();
            return page;
        }
    }
}
