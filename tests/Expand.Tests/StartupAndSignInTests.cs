/*
 * Tests app startup and sign-in: fetching config, the blocks for update and maintenance, stored
 * and expiring tokens, validation on the login and signup pages, and menu navigation with logout.
 * Each test begins with NewInstall so no settings, token or alerts from earlier tests leak in.
 * Start builds a new App each time, so a second Start in one test acts as a relaunch over the same
 * app data.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Expand.Helpers;
using Expand.Views;
using Host;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;
using static Expand.Tests.TestApp;

namespace Expand.Tests
{
    public class StartupAndSignInTests
    {
        [Fact]
        public async Task NewInstallFetchesConfigAndShowsLoginThenKeepsItForADay()
        {
            NewInstall(Default);
            await Start();
            await Shows<FullBackgroundLoginPage>();
            // Both API roots are built from the config server's base URL, one with "/api/" and one
            // with "/identity/".
            Assert.Equal(Default + "/api/", Settings.RootApiUrl);
            Assert.Equal(Default + "/identity/", Settings.SecurityApiUrl);
            Assert.Equal(4, Settings.Config.Lookups.Age.Count);

            // With the config URL pointed at a loopback port the test expects to get no answer,
            // the relaunch still reaches login, so the config saved by the first start is used.
            Preferences.Set("ConfigUrl", "http://127.0.0.1:9/api/config.json");
            await Start();
            await Shows<FullBackgroundLoginPage>();
        }

        [Fact]
        public async Task ConfigUnreachableVersionAndMaintenanceEachBlockTheApp()
        {
            NewInstall(Default);
            // The same unreachable URL on an install with no saved config ends on the maintenance
            // page.
            Preferences.Set("ConfigUrl", "http://127.0.0.1:9/api/config.json");
            await Start();
            await Shows<MaintenancePage>();

            // Each case needs its own install and server, or config saved from the previous case
            // would carry over.
            NewInstall(Server("--version", "9.9.9"));
            await Start();
            await Shows<UpdatePage>();

            NewInstall(Server("--maintenance", "1"));
            await Start();
            await Shows<MaintenancePage>();
        }

        [Fact]
        public async Task StoredTokenOpensHomeExpiringTokenAsksToLogInAgain()
        {
            NewInstall(Default);
            await SignedIn(Default);
            await Start();
            await Shows<HomePage>();
            // HomePage is shown inside a RootFlyoutPage, which becomes the app's main page.
            Assert.IsType<RootFlyoutPage>(AppHost.App.MainPage);

            // With three hours left on the token, a fresh start already sends the user back to
            // login with an alert.
            Settings.AccessTokenExpiration = DateTime.UtcNow.AddHours(3);
            await Start();
            await Shows<FullBackgroundLoginPage>();
            await Alert("Login expired, please log in again");
        }

        [Fact]
        public async Task ResumeWithUnderTwoHoursLeftShowsLogin()
        {
            NewInstall(Default);
            await SignedIn(Default);
            await Start();
            await Shows<HomePage>();
            // While resuming, 90 minutes left is enough to show login, with no alert checked here.
            Settings.AccessTokenExpiration = DateTime.UtcNow.AddMinutes(90);
            await AppHost.Resume();
            await Shows<FullBackgroundLoginPage>();
        }

        [Fact]
        public async Task SignInRefusesEmptyOfflineAndWrongPasswordThenStoresTheToken()
        {
            NewInstall(Default);
            var player = await Register(Default);
            await Start();
            await Shows<FullBackgroundLoginPage>();

            // With both fields empty, the missing-details alert comes before any connectivity or
            // server check.
            await AppHost.Tap("Login");
            await Alert("Please provide your phone number and password to login");

            await AppHost.Type("Phone Number", player.Phone);
            await AppHost.Type("Password", "wrong");
            // The password is wrong, but offline the connectivity alert appears before any server
            // check.
            Connectivity.Offline = true;
            await AppHost.Tap("Login");
            await Alert("No Internet connection detected, cannot login");
            Connectivity.Offline = false;

            // Back online, the same wrong password reaches the server and is refused.
            await AppHost.Tap("Login");
            await Alert("Invalid phone number or password");

            await AppHost.Type("Password", player.Password);
            await AppHost.Tap("Login");
            await Shows<HomePage>();
            Assert.Equal(player.UserId, Settings.UserId);
            Assert.False(string.IsNullOrEmpty(await Settings.AccessTokenGet()));
            Assert.False(string.IsNullOrEmpty(Settings.RefreshToken));
            // A real sign-in stores a token that expires more than four hours ahead.
            Assert.True(Settings.AccessTokenExpiration > DateTime.UtcNow.AddHours(4));
        }

        [Fact]
        public async Task ForgotPasswordOpensRecoveryAsModal()
        {
            NewInstall(Default);
            await Start();
            await Shows<FullBackgroundLoginPage>();
            await AppHost.Tap("Forgot password?");
            await Shows<PasswordRecoveryPage>();
            await AppHost.Tap("Close");
            await Shows<FullBackgroundLoginPage>();
        }

        [Fact]
        public async Task SignUpRefusesMissingMismatchedAndTakenThenRegisters()
        {
            NewInstall(Default);
            var taken = await Register(Default);
            await Start();
            await Shows<FullBackgroundLoginPage>();
            await AppHost.Tap("Register");
            await Shows<FullBackgroundSignupPage>();

            await AppHost.Tap("Signup");
            await Alert("Please provide all details to register");

            // The "07" prefix keeps this number apart from those Register makes, which start with
            // "08"; for example, ticks ending in 12345678 give 0712345678.
            var phone = "07" + DateTime.UtcNow.Ticks % 100000000;
            await AppHost.Type("Phone Number", taken.Phone);
            await AppHost.Type("Name", "Thandi");
            await AppHost.Type("Last Name", "Mokoena");
            await AppHost.Type("Password", "pass123");
            // With the taken phone typed in, the password mismatch is reported before the server's
            // duplicate check is reached.
            await AppHost.Type("Confirm Password", "pass124");
            await AppHost.Tap("Signup");
            await Alert("Confirmation password doesn't match");

            await AppHost.Type("Confirm Password", "pass123");
            await AppHost.Tap("Signup");
            await Alert("This phone number is already registered");

            // Only the phone is retyped; the other fields keep their values.
            await AppHost.Type("Phone Number", phone);
            await AppHost.Tap("Signup");
            await Alert("Profile registered");
            // Registering does not sign in, so the test logs in with the new number.
            await Shows<FullBackgroundLoginPage>();

            await AppHost.Type("Phone Number", phone);
            await AppHost.Type("Password", "pass123");
            await AppHost.Tap("Login");
            await Shows<HomePage>();
        }

        [Fact]
        public async Task MenuOpensPagesAndModalsAndLogoutClearsSignIn()
        {
            NewInstall(Default);
            await SignedIn(Default);
            await Start();
            await Shows<HomePage>();

            await AppHost.Tap("Results");
            await Shows<ResultsPage>();
            await AppHost.Tap("How to play");
            // How to play opens as a modal over Results, and Close returns to Results.
            await Shows<HowToPage>();
            await AppHost.Tap("Close");
            await Shows<ResultsPage>();

            await AppHost.Tap("Logout");
            await Shows<FullBackgroundLoginPage>();
            // Logout leaves the user id and token empty and resets the expiry to
            // DateTime.MinValue.
            Assert.Equal("", Settings.UserId);
            Assert.Equal("", await Settings.AccessTokenGet());
            Assert.Equal(DateTime.MinValue, Settings.AccessTokenExpiration);
        }
    }
}
