// Stand-in for FFImageLoading.Transformations: marks an image to be cropped to a circle.
namespace FFImageLoading.Transformations
{
    public class CircleTransformation : ITransformation
    {
    }
}
