/*
 * A routing effect, resolved by the name "Expand.AutofillEffect", that tells a platform effect
 * which autofill kind a field expects.
 */
using Xamarin.Forms;

namespace Expand.Controls
{
    public enum AutofillContentType
    {
        None,
        Username,
        Password
    }

    public class AutofillEffect : RoutingEffect
    {
        public AutofillEffect() : base("Expand.AutofillEffect")
        {
        }

        public AutofillContentType Type { get; set; }
    }
}
