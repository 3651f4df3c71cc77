/*
 * A star-rating view: changing Value or Max through their bindable properties rebuilds the whole
 * row of star labels, each coloured from the AccentColor dynamic resource.
 */
using System;
using Xamarin.Forms;

namespace Expand
{
    public class Rating : ContentView
    {
        /// <summary>
        /// Value and Max share OnStarsChanged, so setting both in turn rebuilds the stars twice.
        /// </summary>
        public static readonly BindableProperty ValueProperty =
            BindableProperty.Create(nameof(Value), typeof(double), typeof(Rating), 0d, propertyChanged: OnStarsChanged);

        public static readonly BindableProperty MaxProperty =
            BindableProperty.Create(nameof(Max), typeof(double), typeof(Rating), 5d, propertyChanged: OnStarsChanged);

        private readonly StackLayout stars = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 2 };

        public Rating()
        {
            Content = stars;
            BuildStars();
        }

        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public double Max
        {
            get { return (double)GetValue(MaxProperty); }
            set { SetValue(MaxProperty, value); }
        }

        private static void OnStarsChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((Rating)bindable).BuildStars();
        }

        // One star per unit of Max; a star is filled when Value reaches it, e.g. 3.5 of 5 shows 3 filled.
        private void BuildStars()
        {
            // Clearing first makes each rebuild replace the stars instead of appending to them.
            stars.Children.Clear();
            // Ceiling keeps a fractional Max from losing its last star: Max 4.5 gives 5 stars, and
            // Max 0 or below gives none.
            for (var i = 1; i <= (int)Math.Ceiling(Max); i++)
            {
                var star = new Label { Text = i <= Value ? "★" : "☆", FontSize = 20 };
                star.SetDynamicResource(Label.TextColorProperty, "AccentColor");
                stars.Children.Add(star);
            }
        }
    }
}
