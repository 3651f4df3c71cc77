using System.Resources;

namespace Expand.Resx
{
    // The app's string resources (AppResources.resx); grial:Translate reads them through ResourceManager.
    public class AppResources
    {
        public static ResourceManager ResourceManager { get; } = new ResourceManager("Expand.Resx.AppResources", typeof(AppResources).Assembly);
    }
}
