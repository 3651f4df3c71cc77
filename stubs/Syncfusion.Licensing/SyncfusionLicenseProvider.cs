// Stand-in for Syncfusion.Licensing: takes the license string it is given; nothing is kept or checked.
namespace Syncfusion.Licensing
{
    public static class SyncfusionLicenseProvider
    {
        public static void RegisterLicense(string licenseKey)
        {
        }
    }
}
