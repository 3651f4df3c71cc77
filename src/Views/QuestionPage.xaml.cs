/*
 * Shows a timed multiple-choice question, counts down ten seconds and submits the picked answer
 * with the time taken. On first appearance it starts a stopwatch and a one-second timer that
 * refreshes the view model's remaining time and, once ten seconds have passed, pushes the results
 * page modally. The click handler checks connectivity, then saves the answer through the service
 * with the elapsed milliseconds. Failures show an alert, re-enable the button and are reported to
 * crash tracking.
 */
using Expand.Services;
using Expand.ViewModels;
using Expand.ViewModels.Api;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Expand.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QuestionPage : ContentPage
    {
        private QuestionViewModel viewModel;
        private Stopwatch counter;
        /// <summary>
        /// Milliseconds from page load to the first submit attempt that got past the connectivity
        /// check; zero means not yet recorded.
        /// </summary>
        private long elapsed;
        /// <summary>
        /// Stops OnAppearing from creating a second stopwatch and timer when the page appears
        /// again.
        /// </summary>
        private bool isLoaded;
        private bool timerRunning;

        public QuestionPage()
        {
            InitializeComponent();
            BindingContext = viewModel = new QuestionViewModel();
            QuestPicker.SelectedIndex = 0;
            Analytics.TrackEvent("Question");
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true marks the press as handled, so the hardware back button does not
            // leave this page.
            return true;
        }

        protected override void OnPropertyChanged([CallerMemberName]string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (isLoaded)
                return;

            timerRunning = true;
            // Ten seconds ahead, matching the 10000 ms stopwatch limit below; the displayed
            // remaining time is measured against this.
            viewModel.EventDate = DateTime.Now.AddSeconds(10);
            counter = new Stopwatch();
            counter.Start();
            isLoaded = true;

            Device.StartTimer(TimeSpan.FromMilliseconds(1000), () =>
            {
                // The first tick at or past 10000 ms returns false, which stops the timer, and
                // navigates to the results page.
                if (counter.ElapsedMilliseconds >= 10000)
                {
                    timerRunning = false;
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await Navigation.PushModalAsync(new RootFlyoutPage(new ResultsPage()));
                    });
                    return false;
                }
                else
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // For example, three seconds after loading, RemainingTime is about seven
                        // seconds.
                        viewModel.RemainingTime = viewModel.EventDate.Subtract(DateTime.Now);
                    });
                }

                if (!timerRunning)
                {
                    return false;
                }
                return true;
            });
        }

        private async void Button_Clicked(object sender, EventArgs e)
        {
            MultipleChoice c = viewModel.SelectedOption;

            viewModel.IsBusy = true;
            GoButton.IsEnabled = false;

            try
            {
                if (Connectivity.NetworkAccess != NetworkAccess.Internet)
                {
                    // Returns before elapsed is recorded, so a later attempt measures its own
                    // time.
                    await Application.Current.MainPage.DisplayAlert("Error", "No Internet connection detected. Your answer was not submitted.", "Ok");
                    GoButton.IsEnabled = true;
                    return;
                }

                // Only the first attempt is timed: a failed send at 4200 ms followed by a retry at
                // 8000 ms still submits 4200.
                if (elapsed == 0)
                {
                    elapsed = counter.ElapsedMilliseconds;
                }

                ExpandService service = new ExpandService();
                AnswerAd ad = new AnswerAd
                {
                    Answer = c.Value,
                    AnswerDuration = Convert.ToInt32(elapsed),
                    EventId = Guid.Parse(Helpers.Settings.CurrentEventId),
                    UserId = Guid.Parse(Helpers.Settings.UserId)
                };

                await service.SaveAdAnswer(ad);

                GoButton.IsEnabled = false;
                GoButton.Text = "DONE";
                QuestPicker.IsEnabled = false;
            }
            catch (Exception ex)
            {
                await Application.Current.MainPage.DisplayAlert("Error", ex.Message, "Ok");
                // The answer was not saved, so the player may try again.
                GoButton.IsEnabled = true;
                Crashes.TrackError(ex, new Dictionary<string, string>
                    {
                        { "Page", "QuestionPage" },
                        { "Method", "Go_Clicked" },
                        { "User", Helpers.Settings.UserId }
                    });
            }
            finally
            {
                // Runs on every path, including the early return for no connection.
                viewModel.IsBusy = false;
            }
        }
    }
}
