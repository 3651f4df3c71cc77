// Stand-in for FFImageLoading.Forms: CachedImage is a plain Forms Image carrying its transformations.
using System.Collections.Generic;
using Xamarin.Forms;

namespace FFImageLoading
{
    public interface ITransformation
    {
    }
}

namespace FFImageLoading.Forms
{
    /// <summary>
    /// Transformations and the fade are only stored here; FFImageLoading applies them to the loaded
    /// image.
    /// </summary>
    public class CachedImage : Image
    {
        public static readonly BindableProperty TransformationsProperty = BindableProperty.Create(nameof(Transformations), typeof(List<ITransformation>), typeof(CachedImage),
            defaultValueCreator: b => new List<ITransformation>());
        public static readonly BindableProperty FadeAnimationEnabledProperty = BindableProperty.Create(nameof(FadeAnimationEnabled), typeof(bool), typeof(CachedImage), true);

        public List<ITransformation> Transformations { get => (List<ITransformation>)GetValue(TransformationsProperty); set => SetValue(TransformationsProperty, value); }
        public bool FadeAnimationEnabled { get => (bool)GetValue(FadeAnimationEnabledProperty); set => SetValue(FadeAnimationEnabledProperty, value); }
    }
}
