/*
 * Shows the results screen, bound to a ResultsViewModel that the constructor creates and keeps.
 * Each time the page appears it checks for internet access, then loads data with the view model's
 * IsBusy flag held true until loading ends. Load and share failures are shown in an alert and
 * reported to Crashes with page and method tags. The hardware back button is swallowed. The icons
 * open the notifications page or share a packaged image.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.IO;
using Xamarin.Essentials;
using Expand.ViewModels;

using System.Threading.Tasks;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using System.Collections.Generic;

namespace Expand.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ResultsPage : ContentPage
    {
        private ResultsViewModel viewmodel;
        public ResultsPage()
        {
            InitializeComponent();
            // The same instance is kept in a field so OnAppearing drives IsBusy and LoadData on
            // the object the XAML bindings read.
            BindingContext = viewmodel = new ResultsViewModel();
            DeviceDisplay.KeepScreenOn = false;
            Analytics.TrackEvent("Results", null);

        }

        /// <summary>
        /// Returning true marks the back press as handled, so the platform does not pop this page.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return true;
        }



        /// <summary>
        /// Runs on every appearance, so results reload each time the page is shown again, for
        /// example after returning from the notifications page.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            try
            {

                // When offline, the method returns before IsBusy is set, and the finally block
                // still clears it.
                if (Connectivity.NetworkAccess != NetworkAccess.Internet)
                {
                    await Application.Current.MainPage.DisplayAlert("Error", "No Internet connection detected", "Ok");
                    return;
                }

                viewmodel.IsBusy = true;

                await viewmodel.LoadData();


            }
            catch (Exception ex)
            {
                await Application.Current.MainPage.DisplayAlert("Error", "Error fetching results. " + ex.Message, "Ok");
                Crashes.TrackError(ex, new Dictionary<string, string>
                    {
                        { "Page", "ResultsPage" },
                        { "Method", "OnAppearing" }
                    });

            }
            finally
            {
                // Runs on success, on failure and on the offline return, so the busy state is
                // cleared in every path.
                viewmodel.IsBusy = false;
            }

        }
        private async void NotificationIcon_Tapped(object sender, EventArgs e)
        {
            new NavigationPage(new NotificationsPage());
            await Navigation.PushAsync(new NotificationsPage());
        }
        private async void ShareIcon_Tapped(object sender, EventArgs e)
        {
            await ShareFile("I won R4,000 for free by playing Expand");

        }

        /// <summary>
        /// Errors are caught and reported here rather than thrown to the tap handler.
        /// </summary>
        public async Task ShareFile(string text)
        {


            try
            {
                // The package stream is disposed when the try block ends, after both the copy and
                // the share request.
                using var stream = await FileSystem.OpenAppPackageFileAsync("share.png");
                string fileCopy = Path.Combine(FileSystem.AppDataDirectory, "share.png");
                var size = stream.Length;
                var le = File.Exists(fileCopy);
                // A share needs a file on the device, so the packaged image is copied out when the
                // copy is missing or differs in size.
                if (!le || new FileInfo(fileCopy).Length != size)
                    using (var copy = File.Create(fileCopy))
                        await stream.CopyToAsync(copy);
                // The request points at the copy in the app data directory, not at the packaged
                // asset.
                var request = new ShareFileRequest
                {
                    File = new ShareFile(fileCopy),
                    Title = "I won on #Expand",
                };
                await Share.RequestAsync(request);

            }
            catch (Exception ex)
            {
                await Application.Current.MainPage.DisplayAlert("Error", ex.Message, "Ok");
                Crashes.TrackError(ex, new Dictionary<string, string>
                    {
                        { "Page", "ResultsPage" },
                        { "Method", "ShareFile" }
                    });
            }
        }
    }
}
