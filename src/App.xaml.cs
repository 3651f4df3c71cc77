/*
 * Picks the app's first page at startup. It sets up caching, licensing, string resources, the
 * samples catalog and telemetry, then runs a chain of gates in a fixed order: load the remote
 * config, compare versions, check for maintenance, then check the stored token's expiry. GetConfig
 * must run before CheckVersion and CheckMaintenance, because both read Settings.Config. The first
 * gate that fails sets MainPage and returns early. OnResume checks the token again with a tighter
 * limit, and any exception in the constructor is reported to Crashes.
 */
using System;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using MonkeyCache.FileStore;
using Sharpnado.Shades;
using System.Threading.Tasks;
using Syncfusion.Licensing;
using Xamarin.Forms;
using Expand.Managers;
using Expand.Services;
using Expand.Views;
using System.Net;
using Expand.Helpers;
using Xamarin.Essentials;

namespace Expand
{
    public partial class App : Application
    {
        public const string CallbackUri = "oidcexpandza";

        public App()
        {
            try
            {
                // Init app
                InitializeComponent();

                // cache
                Barrel.ApplicationId = "Expand.Native";

                Initializer.Initialize(false, false, null);

                SyncfusionLicenseProvider.RegisterLicense("YOUR_SYNCFUSION_LICENSE_KEY");

                // Stores the resource object under the key "DefaultStringResources", so lookups by
                // that key can find the localized strings.
                Resources["DefaultStringResources"] = new Resx.AppResources();

                SamplesCatalog.Initialize();

                AppCenter.Start("android=YOUR_ANDROID_APP_SECRET;ios=YOUR_IOS_APP_SECRET;",
                                typeof(Analytics), typeof(Crashes));

                Analytics.TrackEvent("App Loaded");

                // no connection
                if (!GetConfig())
                {
                    // GetConfig returns false only when fetching or applying the config throws, so
                    // a network failure shows the same page as a maintenance flag.
                    MainPage = new MaintenancePage();
                    return;
                }

                if (!CheckVersion())
                {
                    MainPage = new UpdatePage();
                    return;
                }

                if (!CheckMaintenance())
                {
                    MainPage = new MaintenancePage();
                    return;
                }

                // if no token (new install), full background login screen
                if (Settings.AccessTokenExpiration == DateTime.MinValue)
                {
                    MainPage = new FullBackgroundLoginPage();
                    return;
                }

                // token will expire in less the 4 hours, full background login screen
                var duration = Settings.AccessTokenExpiration.Subtract(DateTime.UtcNow);
                // A token that expires in 3 hours gives TotalHours 3, which is below 4, so the
                // user must log in. A token that has already expired gives a negative value and is
                // caught here too.
                if (duration.TotalHours < 4)
                {
                    MainPage = new FullBackgroundLoginPage();

                    // Current.MainPage is the login page set just above, and the alert is not
                    // awaited, so the constructor returns while the alert is still pending.
                    Xamarin.Forms.Application.Current.MainPage
                    .DisplayAlert("info", "Login expired, please log in again", "Ok");
                    return;
                }

                // Go to dash me
                MainPage = new RootFlyoutPage();
            }
            catch (Exception e)
            {
                // If the exception is thrown before any MainPage assignment, no page has been set
                // when the constructor ends.
                Crashes.TrackError(e, new System.Collections.Generic.Dictionary<string, string>
                {
                    { "Page", "App" },
                    { "Method", "Constructor" }
                });
            }
        }

        protected override void OnStart()
        {
            base.OnStart();
        }

        protected override void OnResume()
        {
            base.OnResume();

            try
            {
                var duration = Settings.AccessTokenExpiration.Subtract(DateTime.UtcNow);
                // Resume uses a 2-hour limit, below the 4 hours used at startup. With 3 hours left
                // at resume the current page stays, and no alert is shown.
                if (duration.TotalHours < 2)
                {
                    MainPage = new FullBackgroundLoginPage();
                }
            }
            catch (Exception e)
            {
                var message = e.Message;
            }
        }

        protected override void OnSleep()
        {
            base.OnSleep();
        }

        /// <summary>
        /// Returns false only when a config with settings is present and Maintenance is above zero.
        /// A missing config counts as no maintenance.
        /// </summary>
        internal bool CheckMaintenance()
        {
            // bypass for testing
            if (Settings.UserId == "7cf959df-0853-4504-8674-ab7c0d58e2c1")
                return true;

            if (Settings.Config == null || Settings.Config.Settings == null)
                return true;

            if (Settings.Config.Settings.Maintenance > 0)
                return false;

            return true;
        }

        internal bool CheckVersion()
        {
            // bypass for testing
            if (Settings.UserId == "7cf959df-0853-4504-8674-ab7c0d58e2c1")
                return true;

            // When there is no config or no version string, the app is never blocked from
            // starting.
            if (Settings.Config == null || Settings.Config.Settings == null || string.IsNullOrEmpty(Settings.Config.Settings.Version))
                return true;

            // Only a build older than the listed version is sent to the update page; versions that
            // are not numbers must match exactly.
            if (Version.TryParse(VersionTracking.CurrentVersion, out var current) && Version.TryParse(Settings.Config.Settings.Version, out var listed)
                ? current < listed : VersionTracking.CurrentVersion != Settings.Config.Settings.Version)
                return false;
            else
                return true;
        }

        /// <summary>
        /// Downloads the config only when none is cached or the cached copy is more than a day old.
        /// For example, an update at 08:00 UTC yesterday makes AddDays(1) fall before 09:00 today,
        /// so it fetches again. Otherwise it returns true without any network call.
        /// </summary>
        internal bool GetConfig()
        {

            try
            {
                string config = string.Empty;

                DateTime previous = Settings.ExpandConfigUpdated;

                if (string.IsNullOrEmpty(Settings.ExpandConfig) || Settings.ExpandConfigUpdated.AddDays(1) < DateTime.UtcNow)
                {
                    // The cache is cleared first, so a response that does not start with "{" is
                    // not stored and the timestamp stays old. This makes the next start try again.
                    Settings.ExpandConfig = null;
                    using (WebClient client = new WebClient())
                    {
                        config = client.DownloadString(Settings.ConfigUrl);
                        if (config.StartsWith("{"))
                        {
                            Settings.ExpandConfig = config;
                            Settings.ExpandConfigUpdated = DateTime.UtcNow;
                        }
                    }

                    // The login and API base URLs are copied into Settings for later calls, but
                    // only when a config is available.
                    if (Settings.Config != null)
                    {
                        Settings.SecurityApiUrl = Settings.Config.Endpoints.Login;
                        Settings.RootApiUrl = Settings.Config.Endpoints.Api;
                    }
                }
            }
            catch (Exception exception)
            {
                Crashes.TrackError(exception, new System.Collections.Generic.Dictionary<string, string>
                {
                    { "Page", "App" },
                    { "Method", "GetConfig" }
                });
                // Any failure here, including a network error, sends the constructor to
                // MaintenancePage.
                return false;
            }

            return true;
        }

        async Task Refresh()
        {

        }

        /// <summary>
        /// Builds a new RootFlyoutPage on each call, skipping every startup check.
        /// </summary>
        public static Page GetMainPage() => new RootFlyoutPage();
    }
}
