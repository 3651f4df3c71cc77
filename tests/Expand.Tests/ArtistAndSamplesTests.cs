using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Expand.ViewModels;
using Host;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xunit;
using static Expand.Tests.TestApp;

namespace Expand.Tests
{
    public class ArtistAndSamplesTests
    {
        static async Task SignedInHome()
        {
            NewInstall(Default);
            await SignedIn(Default);
            await Start();
            await Shows<Views.HomePage>();
            await Until(() => Visible("Meet the artist"));
        }

        [Fact]
        public async Task ArtistPageShowsTranslatedTextsTestimonialsAndOpensLinks()
        {
            await SignedInHome();
            await AppHost.Tap("Meet the artist");
            await Shows<RichAboutPage>();
            await Until(() => Visible("About the artist") && Visible("Contact us") && Visible("Follow the artist"));

            var page = await AppHost.Run(() => AppHost.CurrentPage);
            var first = ((RichAboutViewModel)page.BindingContext).Testimonials.First();
            var view = await AppHost.Run(() =>
            {
                var template = page.Descendants().OfType<CarouselView>().Single().ItemTemplate;
                var created = (View)template.CreateContent();
                created.BindingContext = first;
                return created;
            });
            var texts = view.Descendants().OfType<Label>().Select(l => l.Text).ToList();
            Assert.Contains(first.Name, texts);
            Assert.Contains(first.Testimonial, texts);
            Assert.Single(view.Descendants().OfType<Rating>());

            await TapPrints("Contact us", "[Browser] mailto:hello@example.com");
            await TapPrints("\uE9A0", "[Browser] https://social.example/artist");
        }

        [Fact]
        public async Task EachCatalogedSampleOpens()
        {
            await SignedInHome();
            Assert.Equal(5, SamplesCatalog.Samples.Count);
            foreach (var name in new[] { "ThemeOverviewPage", "ResponsiveHelpersPage", "CustomSettingsPage" })
            {
                await AppHost.Run(() => SamplesCatalog.Open(name));
                await Until(() => AppHost.CurrentPage.GetType().Name == name && !string.IsNullOrEmpty(AppHost.CurrentPage.Title));
                await AppHost.Run(() => AppHost.CurrentPage.Navigation.PopAsync());
            }
        }

        [Fact]
        public async Task DialogCloseDrawsTheCardAndPops()
        {
            await SignedInHome();
            await AppHost.Run(() => SamplesCatalog.Open("IrregularDialog"));
            await Shows<IrregularDialog>();
            var card = await AppHost.Run(() => AppHost.Elements().OfType<ShareScoreView>().Single());
            await AppHost.Tap("Close");
            await Shows<Views.HomePage>();
            Assert.NotNull(card.LastDrawn);
            Assert.Empty(PopupNavigation.Instance.PopupStack);
        }

        [Fact]
        public async Task WalkthroughStepResetsThenAnimatesIn()
        {
            await SignedInHome();
            await AppHost.Run(() => SamplesCatalog.Open("WalkthroughGradientStepTemplate"));
            await Until(() => AppHost.Elements().OfType<WalkthroughGradientStepTemplate>().Any());
            await Until(() => Visible("Spot the brand") && Visible("Got it"));
            var header = await AppHost.Run(() => AppHost.Find("headerLabel").OfType<Label>().Single());
            await Until(() => header.Opacity == 1 && header.TranslationY == -30);

            var step = await AppHost.Run(() => AppHost.Elements().OfType<WalkthroughGradientStepTemplate>().Single());
            await AppHost.Run(() => step.OnItemDisappearing());
            await Until(() => header.Opacity == 0);
        }
    }
}
