/*
 * Plays a decrypted video ad for a set number of seconds, then moves on to the question page. On
 * its first appearance the page decrypts the stored ad into a separate file using the event hash,
 * builds a LibVLC player for that file and hands it to the video view, whose player-change handler
 * starts playback. A one-second timer counts down to a UTC deadline taken from
 * Settings.CurrentEventAdDuration and updates the view model's remaining time and progress. At the
 * deadline it releases the player and LibVLC and pushes QuestionPage modally.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Expand.Helpers;
using Expand.Models.Api.Response;
using Expand.ViewModels;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Plugin.XamarinFileEncryptorDecryptor;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using LibVLCSharp.Forms.Shared;
using LibVLCSharp.Shared;
using Application = Xamarin.Forms.Application;

namespace Expand.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AdPage : ContentPage
    {
        private LibVLC _libVLC;
        private MediaPlayer _mediaPlayer;
        bool timerRunning;
        private bool isLoaded;

        public AdPage()
        {
            InitializeComponent();

            BindingContext = new AdViewModel();

            DeviceDisplay.KeepScreenOn = true;

            Analytics.TrackEvent("Ad");
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true swallows the hardware back button, so the ad cannot be left early.
            return true;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // OnAppearing can run again when the page reappears, so setup and the countdown happen
            // only once.
            if (isLoaded) return;

            try
            {
                videoView.MediaPlayerChanged += MediaPlayerChanged;

                Core.Initialize();

                _libVLC = new LibVLC();

                var backingFile = Path.Combine(FileSystem.AppDataDirectory, "expandad_dec.mp4");
                // Any decrypted file left from an earlier run is removed before decrypting again.
                if (File.Exists(backingFile))
                    File.Delete(backingFile);

                // A failed decryption throws, so the catch block shows the message and reports it
                // instead of trying to play a missing file.
                if (!await XamEncDec.DecryptFileAsNewFile(true, FileSystem.AppDataDirectory, "", "expandad.mp4",
                    Settings.EventHash, "expandad_dec.mp4"))
                    throw new FileNotFoundException("The ad could not be decrypted.", backingFile);

                using var media = new Media(_libVLC, backingFile, FromType.FromPath);
                _mediaPlayer = new MediaPlayer(_libVLC)
                {
                    Media = media,
                    EnableHardwareDecoding = false
                };

                // Setting the player raises MediaPlayerChanged, whose handler calls Play.
                videoView.MediaPlayer = _mediaPlayer;
            }
            catch (Exception e)
            {
                await DisplayAlert("Error", e.Message, "Ok");

                Crashes.TrackError(e, properties: new Dictionary<string, string>
                {
                    { "Page", nameof(AdPage) },
                    { "Method", nameof(OnAppearing) },
                    { "User", Settings.UserId},
                });
            }

            // The ad's countdown starts even when decrypting or creating the player failed, so
            // the page still moves on to the question.
            isLoaded = true;

            StartAd();
        }
        private void MediaPlayerChanged(object sender, System.EventArgs e)
        {
            _mediaPlayer.Play();

        }
        private void StartAd()
        {
            var vm = BindingContext as AdViewModel;
            vm.Progress = 0;

            timerRunning = true;

            Settings.CurrentEventAdDuration = Settings.CurrentEventAdDuration;

            // Fixed deadline; for example, a duration of 30 seconds ends the ad 30 seconds after
            // this point.
            var dt = DateTime.UtcNow.AddSeconds(Settings.CurrentEventAdDuration);

            vm.RemainingTime = TimeSpan.FromSeconds(Settings.CurrentEventAdDuration);

            Device.StartTimer(TimeSpan.FromMilliseconds(1000), () =>
            {
                if (DateTime.UtcNow > dt)
                {
                    timerRunning = false;

                    // The player may be null if setup failed, hence the null-conditional calls.
                    _mediaPlayer?.Stop();
                    _mediaPlayer?.Dispose();

                    videoView.MediaPlayerChanged -= MediaPlayerChanged;
                    _libVLC?.Dispose();

                    VidContainer.Children.Clear();

                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await Navigation.PushModalAsync(new QuestionPage());
                    });

                    return false; // runs again, or false to stop
                }

                // The remaining time is refreshed on the main thread because it is a bound view
                // model property.
                Device.BeginInvokeOnMainThread(CalcAdTime(vm, dt));
                return timerRunning; // runs again, or false to stop
            });
        }

        static Action CalcAdTime(AdViewModel vm, DateTime dt)
        {
            return () =>
            {
                vm.RemainingTime = AdRemaining(vm, dt);
            };
        }

        static TimeSpan AdRemaining(AdViewModel vm, DateTime dt)
        {
            var ts = dt.Subtract(DateTime.UtcNow);

            // With a 30 second duration and 15 seconds left: 15*100/30 = 50, 50/100 = 0.5, so
            // progress is 1 - 0.5 = 0.5.
            vm.Progress = 1 - (ts.TotalSeconds * 100 / Settings.CurrentEventAdDuration) / 100;

            return ts;
        }
    }
}
