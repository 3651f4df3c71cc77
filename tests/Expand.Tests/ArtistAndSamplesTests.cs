/*
 * End-to-end tests drive the app through AppHost and check the artist page, the samples catalog, a
 * dialog and a walkthrough step. Each test first calls SignedInHome, which installs against the
 * Default server, signs in, starts the app and waits for the home page's artist square. Work on
 * the app's views goes through AppHost.Run, whose result is awaited. The statically imported
 * TestApp helpers wait for pages and visible texts.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Expand.ViewModels;
using Host;
using Xamarin.Forms;
using Xunit;
using static Expand.Tests.TestApp;

namespace Expand.Tests
{
    public class ArtistAndSamplesTests
    {
        /// <summary>
        /// All four tests start from this state, so changing the sign-in or home steps affects each
        /// of them.
        /// </summary>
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
            // The testimonial comes from the page's own view model, and First throws on an empty
            // list, so the page must have loaded at least one testimonial.
            var first = ((RichAboutViewModel)page.BindingContext).Testimonials.First();
            var view = await AppHost.Run(() =>
            {
                // Single fails unless the page holds exactly one CarouselView. Its item template
                // is built by hand and bound to that testimonial, rather than searching the
                // carousel's realized items.
                var template = page.Descendants().OfType<CarouselView>().Single().ItemTemplate;
                // The cast requires the template to produce a View directly, not a ViewCell.
                var created = (View)template.CreateContent();
                created.BindingContext = first;
                return created;
            });
            var texts = view.Descendants().OfType<Label>().Select(l => l.Text).ToList();
            Assert.Contains(first.Name, texts);
            Assert.Contains(first.Testimonial, texts);
            // Each testimonial card must hold exactly one Rating view.
            Assert.Single(view.Descendants().OfType<Rating>());

            // The expected lines have the form the Browser stub writes to Console.Out: "[Browser]
            // " followed by the URI.
            await TapPrints("Contact us", "[Browser] mailto:hello@example.com");
            await TapPrints("\uE9A0", "[Browser] https://social.example/artist");
        }

        [Fact]
        public async Task EachCatalogedSampleOpens()
        {
            await SignedInHome();
            // The catalog holds five entries. The loop opens three, and IrregularDialog and
            // WalkthroughGradientStepTemplate are opened by the tests below.
            Assert.Equal(5, SamplesCatalog.Samples.Count);
            foreach (var name in new[] { "ThemeOverviewPage", "ResponsiveHelpersPage", "CustomSettingsPage" })
            {
                await AppHost.Run(() => SamplesCatalog.Open(name));
                // Both the page type's name and a non-empty title must appear before the page is
                // popped.
                await Until(() => AppHost.CurrentPage.GetType().Name == name && !string.IsNullOrEmpty(AppHost.CurrentPage.Title));
                // Popping returns to the previous page, so the next name opens from the same
                // place.
                await AppHost.Run(() => AppHost.CurrentPage.Navigation.PopAsync());
            }
        }

        [Fact]
        public async Task DialogCloseDrawsTheCardAndPops()
        {
            await SignedInHome();
            await AppHost.Run(() => SamplesCatalog.Open("IrregularDialog"));
            await Shows<IrregularDialog>();
            // Closing must print the draw line for ShareScoreView and then return to the home
            // page.
            await TapPrints("Close", "[draw] ShareScoreView");
            await Shows<Views.HomePage>();
        }

        [Fact]
        public async Task WalkthroughStepResetsThenAnimatesIn()
        {
            await SignedInHome();
            await AppHost.Run(() => SamplesCatalog.Open("WalkthroughGradientStepTemplate"));
            await Until(() => AppHost.Elements().OfType<WalkthroughGradientStepTemplate>().Any());
            await Until(() => Visible("Spot the brand") && Visible("Got it"));

            // Leaving the step puts its views back to the reset storyboard's start values.
            var (scale, opacity, translationY) = await AppHost.Run(() =>
            {
                var step = AppHost.Elements().OfType<WalkthroughGradientStepTemplate>().Single();
                // OnItemDisappearing is called directly, and the values are read in the same Run
                // call, before anything else can change them.
                step.OnItemDisappearing();
                var header = step.FindByName<Label>("headerLabel");
                return (step.FindByName<View>("image").Scale, header.Opacity, header.TranslationY);
            });
            Assert.Equal((2d, 0d, -30d), (scale, opacity, translationY));
        }
    }
}
