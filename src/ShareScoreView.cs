/*
 * A fixed share card with a centred title and subtitle whose bold style and text colour come from
 * the app's dynamic resources.
 */
using System;
using Xamarin.Forms;

namespace Expand
{
    public class ShareScoreView : ContentView
    {
        // Set by the platform's renderer, which draws the card to a bitmap.
        public EventHandler OnDrawBitmap;

        public ShareScoreView()
        {
            var title = new Label { Text = "Share your score", FontSize = 20, HorizontalTextAlignment = TextAlignment.Center };
            // A dynamic resource follows later changes to the resource under this key instead of
            // copying its value once.
            title.SetDynamicResource(StyleProperty, "LabelBoldStyle");
            var subtitle = new Label { Text = "Tell your friends how fast you spotted the brand.", HorizontalTextAlignment = TextAlignment.Center };
            subtitle.SetDynamicResource(Label.TextColorProperty, "BaseTextColor");
            Content = new StackLayout { Padding = new Thickness(20), Spacing = 10, VerticalOptions = LayoutOptions.Center, Children = { title, subtitle } };
        }
    }
}
