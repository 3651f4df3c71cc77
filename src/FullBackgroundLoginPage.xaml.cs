/*
 * A login page binds its own UserName and Password properties to the XAML. When the button is
 * pressed, it checks the network permission and connectivity, then authenticates through the
 * identity service. On success the returned tokens and user id go into settings, and the app's
 * main page becomes the flyout root; otherwise the service's error text is shown. Exceptions from
 * construction and the click handler are reported to App Center Crashes. Sign-up and password
 * recovery open as modal pages.
 */
using System;
using System.Collections.Generic;
using XamAuth.Services;
using Microsoft.AppCenter.Crashes;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Expand
{
    public partial class FullBackgroundLoginPage : ContentPage
    {


        private readonly OidcIdentityService _oidcIdentityService;
        public string UserName { get; set; }
        public string Password { get; set; }
        #region Constructor
        public FullBackgroundLoginPage()
        {
            try
            {
                InitializeComponent();
                // Setting the page as its own binding context lets XAML bindings resolve against
                // UserName and Password.
                BindingContext = this;

                // Initialise the identity service.
                _oidcIdentityService = new OidcIdentityService();
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex, new Dictionary<string, string> { { "Page", "FullBackgroundLoginPage" }, { "Method", "Constructor" } });
            }

            // This runs after the try/catch, so the busy flag is cleared even when initialization
            // threw.
            IsBusy = false;
        }

        /// <summary>
        /// Granted returns at once. Denied on iOS shows an alert and returns without a request. Any
        /// other status may show a rationale and then requests the permission.
        /// </summary>
        public async System.Threading.Tasks.Task<PermissionStatus> CheckAndRequestNetwork()
        {
            var status = await Permissions.CheckStatusAsync<Permissions.NetworkState>();

            if (status == PermissionStatus.Granted)
                return status;

            if (status == PermissionStatus.Denied && DeviceInfo.Platform == DevicePlatform.iOS)
            {
                // Prompt the user to turn on in settings
                // On iOS once a permission has been denied it may not be requested again from the application
                await DisplayAlert("Access", "Expand requires access to check your internet connection. Please allow this permission to play Expand", "Ok");
                return status;
            }

            // The rationale alert only informs the user; the request below runs whether or not it
            // was shown.
            if (Permissions.ShouldShowRationale<Permissions.NetworkState>())
            {
                // Prompt the user with additional information as to why the permission is needed
                await DisplayAlert("Access", "Expand requires access to check your internet connection. Please allow this permission to play Expand", "Ok");
            }

            status = await Permissions.RequestAsync<Permissions.NetworkState>();

            return status;
        }
        #endregion

        #region Event Handlers
        private async void Button_Clicked(object sender, EventArgs e)
        {
            try
            {
                IsBusy = true;

                // Permission failures are only logged, so the login continues to the connectivity
                // check, which is the real gate; the returned status is ignored.
                try
                {
                    await CheckAndRequestNetwork();
                }
                catch (Exception permissionsException)
                {
                    Crashes.TrackError(permissionsException, new Dictionary<string, string> { { "Page", "LoginPage" }, { "Method", "Permissions" } });
                }

                // Only NetworkAccess.Internet passes; Local, ConstrainedInternet or None stop the
                // login.
                if (Connectivity.NetworkAccess != NetworkAccess.Internet)
                {
                    await Application.Current.MainPage.DisplayAlert("Error", "No Internet connection detected, cannot login", "Ok");
                    return;
                }

                // A null or empty value in either field stops the login before any request is
                // sent.
                if (string.IsNullOrEmpty(UserName) || string.IsNullOrEmpty(Password))
                {
                    await Application.Current.MainPage.DisplayAlert("Error", "Please provide your phone number and password to login", "Ok");
                    return;
                }

                await Login();
            }
            catch (Exception ex)
            {
                await DisplayAlert("Error", ex.Message, "Ok");

                // The crash report carries the entered UserName under the PhoneNumber key.
                Crashes.TrackError(ex, new Dictionary<string, string> {
                    {"Page", "Login" },
                    {"Method", "Login_Clicked" },
                    {"PhoneNumber", UserName }
                });
            }
            finally
            {
                // The finally block also runs on the early returns above, so IsBusy is reset on
                // every path.
                IsBusy = false;
            }
        }

        private async System.Threading.Tasks.Task Login()
        {
            // Autofill credentials are committed before authentication, whatever its outcome.
            DependencyService.Get<Services.ICrossAutofillManager>().Commit();

            // Send login request...
            var credentials = await _oidcIdentityService.Authenticate(new LoginRequest
            {
                Email = UserName,
                Password = Password
            });

            // Success needs both no error flag and a non-empty access token; anything else shows
            // credentials.Error.
            if (!credentials.IsError && !string.IsNullOrEmpty(credentials.AccessToken))
            {
                await Helpers.Settings.AccessTokenSet(credentials.AccessToken);
                // The expiration arrives as a DateTimeOffset and is stored as its UTC DateTime.
                Helpers.Settings.AccessTokenExpiration = credentials.AccessTokenExpiration.UtcDateTime;
                Helpers.Settings.RefreshToken = credentials.RefreshToken;
                Helpers.Settings.UserId = credentials.UserId;

                // Replacing MainPage discards the login page instead of pushing onto its stack.
                Application.Current.MainPage = new RootFlyoutPage();
            }
            else
            {
                await DisplayAlert("Error", credentials.Error, "Ok");
            }
        }

        private async void Register_Tapped(object sender, EventArgs e)
        {
            // Wrapping the page in a NavigationPage gives the modal its own navigation stack and
            // bar.
            var nav = new NavigationPage(new FullBackgroundSignupPage());
            await this.Navigation.PushModalAsync(nav);
        }
        private async void Forgot_Tapped(object sender, EventArgs e)
        {
            var nav = new NavigationPage(new PasswordRecoveryPage());
            await this.Navigation.PushModalAsync(nav);
        }
        #endregion
    }
}
