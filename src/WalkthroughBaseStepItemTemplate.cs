/*
 * Base view for one walkthrough step: four bindable properties carry its background image,
 * heading, body text and button text, and three events announce that it was created, shown or
 * left. It sets no content of its own, so subclasses or their templates must draw the step from
 * these properties. The events fire only through the three On methods, so a subclass that
 * subscribes gets nothing unless its host calls them.
 */
using System;
using Xamarin.Forms;

namespace Expand
{
    public class WalkthroughBaseStepItemTemplate : ContentView
    {
        /// <summary>
        /// No default value is given, so each property reads null until it is set or bound.
        /// </summary>
        public static readonly BindableProperty StepBackgroundImageProperty =
            BindableProperty.Create(nameof(StepBackgroundImage), typeof(ImageSource), typeof(WalkthroughBaseStepItemTemplate));

        public static readonly BindableProperty HeaderProperty =
            BindableProperty.Create(nameof(Header), typeof(string), typeof(WalkthroughBaseStepItemTemplate));

        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(WalkthroughBaseStepItemTemplate));

        public static readonly BindableProperty ButtonTextProperty =
            BindableProperty.Create(nameof(ButtonText), typeof(string), typeof(WalkthroughBaseStepItemTemplate));

        public event EventHandler ItemInitialized;
        public event EventHandler ItemAppearing;
        public event EventHandler ItemDisappearing;

        public ImageSource StepBackgroundImage
        {
            get { return (ImageSource)GetValue(StepBackgroundImageProperty); }
            set { SetValue(StepBackgroundImageProperty, value); }
        }

        public string Header
        {
            get { return (string)GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public string ButtonText
        {
            get { return (string)GetValue(ButtonTextProperty); }
            set { SetValue(ButtonTextProperty, value); }
        }

        // The host (a carousel or a page) calls these as the step is created, shown and left.
        public void OnItemInitialized()
        {
            // The null-conditional call turns each On method into a no-op when nothing has
            // subscribed.
            ItemInitialized?.Invoke(this, EventArgs.Empty);
        }

        public void OnItemAppearing()
        {
            ItemAppearing?.Invoke(this, EventArgs.Empty);
        }

        public void OnItemDisappearing()
        {
            ItemDisappearing?.Invoke(this, EventArgs.Empty);
        }
    }
}
