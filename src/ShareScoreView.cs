using System;
using Xamarin.Forms;

namespace Expand
{
    public class ShareScoreView : ContentView
    {
        public EventHandler OnDrawBitmap;

        public ShareScoreView()
        {
            var title = new Label { Text = "Share your score", FontSize = 20, HorizontalTextAlignment = TextAlignment.Center };
            title.SetDynamicResource(StyleProperty, "LabelBoldStyle");
            var subtitle = new Label { Text = "Tell your friends how fast you spotted the brand.", HorizontalTextAlignment = TextAlignment.Center };
            subtitle.SetDynamicResource(Label.TextColorProperty, "BaseTextColor");
            Content = new StackLayout { Padding = new Thickness(20), Spacing = 10, VerticalOptions = LayoutOptions.Center, Children = { title, subtitle } };

            // Nothing is rendered off screen here: drawing the card records when it was drawn.
            OnDrawBitmap = (sender, e) => LastDrawn = DateTime.UtcNow;
        }

        public DateTime? LastDrawn { get; private set; }
    }
}
