// Stand-in for UXDivers.Grial: scroll tracking and scroll-driven animation behaviours.
using System;
using Xamarin.Forms;

namespace UXDivers.Grial
{
    public class ScrollViewScrollBehavior : Behavior<ScrollView>
    {
        public static readonly BindableProperty AbsoluteScrollYProperty =
            BindableProperty.Create(nameof(AbsoluteScrollY), typeof(double), typeof(ScrollViewScrollBehavior), 0d);

        public double AbsoluteScrollY
        {
            get => (double)GetValue(AbsoluteScrollYProperty);
            set => SetValue(AbsoluteScrollYProperty, value);
        }

        protected override void OnAttachedTo(ScrollView bindable)
        {
            base.OnAttachedTo(bindable);
            bindable.Scrolled += OnScrolled;
            AbsoluteScrollY = bindable.ScrollY;
        }

        protected override void OnDetachingFrom(ScrollView bindable)
        {
            bindable.Scrolled -= OnScrolled;
            base.OnDetachingFrom(bindable);
        }

        void OnScrolled(object sender, ScrolledEventArgs e) => AbsoluteScrollY = e.ScrollY;
    }

    public abstract class AnimatedBaseBehavior : Behavior<VisualElement>
    {
        public static readonly BindableProperty ProgressProperty =
            BindableProperty.Create("Progress", typeof(double), typeof(AnimatedBaseBehavior), 0d, propertyChanged: Changed);

        protected VisualElement Target { get; private set; }

        public double Progress
        {
            get => (double)GetValue(ProgressProperty);
            set => SetValue(ProgressProperty, value);
        }

        protected static void Changed(BindableObject bindable, object oldValue, object newValue)
        {
            var behavior = (AnimatedBaseBehavior)bindable;
            if (behavior.Target != null)
                behavior.Apply(behavior.Target);
        }

        protected abstract void Apply(VisualElement target);

        protected override void OnAttachedTo(VisualElement bindable)
        {
            base.OnAttachedTo(bindable);
            Target = bindable;
            Apply(bindable);
        }

        protected override void OnDetachingFrom(VisualElement bindable)
        {
            Target = null;
            base.OnDetachingFrom(bindable);
        }
    }

    public abstract class AnimatedIntervalBaseBehavior : AnimatedBaseBehavior
    {
        public static readonly BindableProperty ProgressStartProperty =
            BindableProperty.Create("ProgressStart", typeof(double), typeof(AnimatedIntervalBaseBehavior), 0d, propertyChanged: Changed);
        public static readonly BindableProperty ProgressEndProperty =
            BindableProperty.Create("ProgressEnd", typeof(double), typeof(AnimatedIntervalBaseBehavior), 1d, propertyChanged: Changed);

        public double ProgressStart
        {
            get => (double)GetValue(ProgressStartProperty);
            set => SetValue(ProgressStartProperty, value);
        }

        public double ProgressEnd
        {
            get => (double)GetValue(ProgressEndProperty);
            set => SetValue(ProgressEndProperty, value);
        }

        // Progress mapped onto [0, 1] inside [ProgressStart, ProgressEnd].
        protected double Ratio
        {
            get
            {
                var span = ProgressEnd - ProgressStart;
                if (span == 0)
                    return Progress >= ProgressEnd ? 1 : 0;
                return Math.Max(0, Math.Min(1, (Progress - ProgressStart) / span));
            }
        }
    }

    public abstract class AnimatedDouble : AnimatedIntervalBaseBehavior
    {
        public static readonly BindableProperty StartProperty =
            BindableProperty.Create("Start", typeof(double), typeof(AnimatedDouble), 0d, propertyChanged: Changed);
        public static readonly BindableProperty EndProperty =
            BindableProperty.Create("End", typeof(double), typeof(AnimatedDouble), 1d, propertyChanged: Changed);

        public double Start
        {
            get => (double)GetValue(StartProperty);
            set => SetValue(StartProperty, value);
        }

        public double End
        {
            get => (double)GetValue(EndProperty);
            set => SetValue(EndProperty, value);
        }

        protected double Value => Start + (End - Start) * Ratio;
    }

    public class AnimatedTranslationY : AnimatedDouble
    {
        protected override void Apply(VisualElement target) => target.TranslationY = Value;
    }

    public class AnimatedOpacity : AnimatedDouble
    {
        protected override void Apply(VisualElement target) => target.Opacity = Value;
    }

    public class AnimatedScale : AnimatedDouble
    {
        protected override void Apply(VisualElement target) => target.Scale = Value;
    }
}
