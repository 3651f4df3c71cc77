// Stand-in for Syncfusion.Licensing: keeps the license string it is given; nothing is checked.
namespace Syncfusion.Licensing
{
    public static class SyncfusionLicenseProvider
    {
        public static string License { get; private set; }

        public static void RegisterLicense(string licenseKey)
        {
            License = licenseKey;
        }
    }
}
