/*
 * Registration page that binds to itself so its five string properties hold the form input, and on
 * the register button checks network permission and connectivity, validates the input, sends it to
 * ExpandService.CreateProfile and reports the outcome in alerts. Success and the close button both
 * pop the page off the modal stack. IsBusy is raised for the whole registration attempt and
 * cleared in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Expand.Services;
using Expand.ViewModels.Api;
using Microsoft.AppCenter.Crashes;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Expand
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FullBackgroundSignupPage : ContentPage
    {
        public FullBackgroundSignupPage()
        {
            InitializeComponent();
            // Binding the page to itself lets the XAML bind directly to the properties below; they
            // are plain auto-properties with no change notification, so setting them from code
            // would not refresh the view.
            this.BindingContext = this;
        }

        private async void OnCloseButtonClicked(object sender, EventArgs args)
        {
            // Assumes the page was pushed with PushModalAsync; the successful registration path
            // closes it the same way.
            await this.Navigation.PopModalAsync();
        }

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
        }
        public string ConfirmPassword { get; set; }

        public string LastName { get; set; }

        public string Name { get; set; }

        public string Password { get; set; }
        public string PhoneNumber { get; set; }

        async void Button_Clicked(object sender, System.EventArgs e)
        {
            try
            {
                // The finally block clears IsBusy on every exit, including the early returns after
                // each failed check.
                IsBusy = true;
                try
                {
                    // A permission check that throws is only logged; registration still goes on to
                    // the connectivity test below.
                    await CheckAndRequestNetwork();
                }
                catch (Exception ex)
                {
                    Crashes.TrackError(ex, new Dictionary<string, string>
                    {
                        {"Page", "Register"},
                        {"Method", "Button_Clicked"}
                    });
                }
                // The returned permission status is ignored; only actual internet access decides
                // whether registration continues.
                if (Connectivity.NetworkAccess != NetworkAccess.Internet)
                {
                    await Application.Current.MainPage.DisplayAlert("Error", "No Internet connection detected, cannot register", "Ok");
                    return;
                }

                // All five fields are required; null or empty is rejected, but whitespace-only
                // input passes.
                if (String.IsNullOrEmpty(ConfirmPassword) || String.IsNullOrEmpty(LastName) || String.IsNullOrEmpty(Name) || String.IsNullOrEmpty(Password) || String.IsNullOrEmpty(PhoneNumber))
                {
                    await Application.Current.MainPage.DisplayAlert("Error", "Please provide all details to register", "Ok");
                    return;
                }

                // ConfirmPassword is known to be non-null here, and string.Equals compares
                // ordinally and case-sensitively, so "Abc" and "abc" do not match.
                if (!ConfirmPassword.Equals(Password))
                {
                    await Application.Current.MainPage.DisplayAlert("Error", "Confirmation password doesn't match", "Ok");
                    return;
                }

                ExpandService service = new ExpandService();
                RegisterRequest request = new RegisterRequest
                {
                    FirstName = Name,
                    LastName = LastName,
                    Password = Password,
                    PhoneNumber = PhoneNumber
                };

                Result<bool> result = await service.CreateProfile(request);
                if (result.Succeeded)
                {
                    await Application.Current.MainPage.DisplayAlert("info", "Profile registered", "Ok");
                    await this.Navigation.PopModalAsync();
                    return;
                }

                // Only the first message from the failed result is shown, and the page stays open
                // for another attempt.
                await Application.Current.MainPage.DisplayAlert("Error", result.Messages[0], "Ok");

            }
            catch (Exception ex)
            {
                // Any other exception is shown to the user and then sent to App Center Crashes
                // with page and method tags.
                await DisplayAlert("Error", ex.Message, "Ok");
                Crashes.TrackError(ex, new Dictionary<string, string>
                {
                    {"Page", "Register"},
                    {"Method", "Save_Clicked"}
                });
            }

            finally
            {
                IsBusy = false;
            }
        }
        /// <summary>
        /// Returns Granted immediately; on iOS a Denied status only shows an alert and is returned
        /// as is, since it cannot be requested again; otherwise it may show a rationale alert and
        /// then asks the user, returning that answer.
        /// </summary>
        public async Task<PermissionStatus> CheckAndRequestNetwork()
        {
            PermissionStatus status = await Permissions.CheckStatusAsync<Permissions.NetworkState>();

            if (status == PermissionStatus.Granted)
                return status;

            if (status == PermissionStatus.Denied && DeviceInfo.Platform == DevicePlatform.iOS)
            {
                // Prompt the user to turn on in settings
                // On iOS once a permission has been denied it may not be requested again from the application
                await DisplayAlert("Access", "Expand requires access to check your internet connection. Please allow this permission to play Expand", "Ok");
                return status;
            }

            if (Permissions.ShouldShowRationale<Permissions.NetworkState>())
            {
                // Prompt the user with additional information as to why the permission is needed
                await DisplayAlert("Access", "Expand requires access to check your internet connection. Please allow this permission to play Expand", "Ok");
            }

            status = await Permissions.RequestAsync<Permissions.NetworkState>();

            return status;
        }
    }
}
