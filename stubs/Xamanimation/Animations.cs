// Stand-in for Xamanimation: XAML animations and storyboards that run Xamarin.Forms' own view animations.
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Xamanimation
{
    public abstract class AnimationBase : BindableObject
    {
        public VisualElement Target { get; set; }
        public uint Duration { get; set; } = 1000;

        public Task Begin() => BeginAnimation();

        protected abstract Task BeginAnimation();
    }

    public class FadeInAnimation : AnimationBase
    {
        protected override Task BeginAnimation() => Target.FadeTo(1, Duration);
    }

    public class FadeToAnimation : AnimationBase
    {
        public double Opacity { get; set; }

        protected override Task BeginAnimation() => Target.FadeTo(Opacity, Duration);
    }

    public class ScaleToAnimation : AnimationBase
    {
        public double Scale { get; set; }

        protected override Task BeginAnimation() => Target.ScaleTo(Scale, Duration);
    }

    public class TranslateToAnimation : AnimationBase
    {
        public double TranslateX { get; set; }
        public double TranslateY { get; set; }

        protected override Task BeginAnimation() => Target.TranslateTo(TranslateX, TranslateY, Duration);
    }

    [ContentProperty(nameof(Animations))]
    public class StoryBoard : AnimationBase
    {
        public List<AnimationBase> Animations { get; } = new List<AnimationBase>();

        protected override async Task BeginAnimation()
        {
            foreach (var animation in Animations)
            {
                animation.Target = animation.Target ?? Target;
                await animation.Begin();
            }
        }
    }

    public class BeginAnimation : TriggerAction<VisualElement>
    {
        public AnimationBase Animation { get; set; }

        protected override async void Invoke(VisualElement sender)
        {
            if (Animation == null)
                return;
            Animation.Target = Animation.Target ?? sender;
            await Animation.Begin();
        }
    }
}
