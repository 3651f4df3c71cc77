/*
 * A Xamanimation step that stops any running animations on the target, then assigns the chosen
 * opacity, scale and translations directly and finishes at once.
 */
using System.Threading.Tasks;
using Xamanimation;
using Xamarin.Forms;

namespace Expand
{
    // Puts the target back to a start state at once; only the values set in XAML are applied.
    public class Reset : AnimationBase
    {
        /// <summary>
        /// NaN marks a value as unset; any number, zero included, is applied.
        /// </summary>
        public double Opacity { get; set; } = double.NaN;
        public double Scale { get; set; } = double.NaN;
        public double TranslateX { get; set; } = double.NaN;
        public double TranslateY { get; set; } = double.NaN;

        protected override Task BeginAnimation()
        {
            if (Target == null)
                return Task.CompletedTask;

            // Cancelling first keeps an animation still in flight from overwriting the values set
            // below.
            Target.CancelAnimations();
            if (!double.IsNaN(Opacity))
                Target.Opacity = Opacity;
            if (!double.IsNaN(Scale))
                Target.Scale = Scale;
            if (!double.IsNaN(TranslateX))
                Target.TranslationX = TranslateX;
            if (!double.IsNaN(TranslateY))
                Target.TranslationY = TranslateY;
            return Task.CompletedTask;
        }
    }
}
