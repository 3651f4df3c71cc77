/*
 * Builds a scrolling page with a bold heading, a block of plain text and, unless told otherwise, a
 * Close button that pops the top modal page. The four subclasses differ only in the fixed title
 * and text they pass to it.
 */
using Xamarin.Forms;

namespace Expand.Views
{
    // A plain page of text; opened as a modal from the menu or the login page, Close pops it.
    public class TextPage : ContentPage
    {
        public TextPage(string title, string text, bool closes = true)
        {
            Title = title;
            // Set as a dynamic resource, so the background follows later changes to BasePageColor;
            // the styles below are instead read once by indexer and throw if their key is missing.
            SetDynamicResource(BackgroundColorProperty, "BasePageColor");
            var layout = new StackLayout { Padding = 20, Spacing = 20 };
            layout.Children.Add(new Label { Text = title, FontSize = 22, Style = (Style)Application.Current.Resources["LabelBoldStyle"] });
            layout.Children.Add(new Label { Text = text });
            // Pass false where the page is not opened as a modal, because the button only ever
            // pops the modal stack.
            if (closes)
            {
                var close = new Button { Text = "Close", Style = (Style)Application.Current.Resources["PrimaryActionButtonStyle"] };
                close.Clicked += async (sender, e) => await Navigation.PopModalAsync();
                layout.Children.Add(close);
            }
            Content = new ScrollView { Content = layout };
        }
    }

    public class HowToPage : TextPage
    {
        public HowToPage() : base("How to play", "Register for the next event on Home before it starts. When it starts, watch the clip and type the brand you saw, then watch the ad and answer its question. The fastest right answers win cash; a right answer about the ad wins airtime.") { }
    }

    public class FaqPage : TextPage
    {
        public FaqPage() : base("FAQ", "When are the results shown? Right after the question closes, on the Results page.\n\nDo I need data? Yes, the game is played live over the internet.") { }
    }

    public class PrivacyPage : TextPage
    {
        public PrivacyPage() : base("Privacy Policy", "Expand keeps your phone number, your profile and your answers to run the game and pay out prizes. They are not sold to anyone.") { }
    }

    public class TermsPage : TextPage
    {
        public TermsPage() : base("Terms and Conditions", "One account per phone number. Prizes are paid to the registered phone number. Answers sent after an event closes do not count.") { }
    }
}
