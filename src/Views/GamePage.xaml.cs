/*
 * Runs a timed round. On its first appearance the page decrypts an encrypted clip from app data
 * into a separate file, plays it through LibVLC in the page's video view, and sets a 30-second
 * countdown. A one-second timer refreshes the remaining time on the view model; once the stopwatch
 * passes 29 seconds, it tears down the player and opens AdPage modally. The submit button sends
 * the typed answer with the milliseconds read from that same stopwatch, so StartGame must have run
 * before an answer is sent. Back navigation is blocked on this page.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Expand.Services;
using Expand.ViewModels;
using Expand.ViewModels.Api;
using LibVLCSharp.Shared;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using settings = Expand.Helpers.Settings;
using Plugin.XamarinFileEncryptorDecryptor;

using System.Diagnostics;

namespace Expand.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GamePage : ContentPage
    {
        /// <summary>
        /// View model bound to the page; EventDate is the countdown target and RemainingTime is the
        /// value the page shows.
        /// </summary>
        GameViewModel _viewModel = null;

        LibVLC _libVLC;
        LibVLCSharp.Shared.MediaPlayer _mediaPlayer;
        /// <summary>
        /// Created in StartGame; both the tick callback and Button_Clicked read its elapsed time.
        /// </summary>
        Stopwatch counter = null;
        /// <summary>
        /// Set after StartGame finishes, so a later OnAppearing returns early instead of decrypting
        /// and playing again.
        /// </summary>
        bool loaded = false;
        /// <summary>
        /// Cleared once the time-up branch has pushed AdPage; the tick callback then returns false,
        /// which stops Device.StartTimer.
        /// </summary>
        bool timerRunning = false;
        /// <summary>
        /// Captured on the first submit that passes the connectivity check and kept afterwards, so
        /// a retry after a failed save sends the same answer time.
        /// </summary>
        long elapsed = 0;

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            if(loaded)
            {
                return;
            }

            await StartGame();
            loaded = true;
        }

        /// <summary>
        /// Starts playback as soon as the view receives a player, which happens when StartGame
        /// assigns videoView.MediaPlayer.
        /// </summary>
        private void MediaPlayerChanged(object sender, EventArgs e)
        {
            _mediaPlayer.Play();
        }

        public GamePage()
        {
            InitializeComponent();
            BindingContext = _viewModel = new GameViewModel();
            // Keeps the display awake for the whole round.
            DeviceDisplay.KeepScreenOn = true;
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("Game");
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        protected override bool OnBackButtonPressed()
        {
            //this prevents the user from accessing the back button, it is neccessary for the game
            return true;
        }

        /// <summary>
        /// Hooks the player-change event, initialises LibVLC, removes an old decrypted copy,
        /// decrypts expand.mp4 into expand_dec.mp4 using the seed from settings.EventHash, then
        /// attaches a player. Errors are shown and reported, but the clock below still starts
        /// afterwards.
        /// </summary>
        private async Task<bool> StartGame()
        {
            if (loaded == true)
                return true;

            //bind mediaplayer to event
            videoView.MediaPlayerChanged += MediaPlayerChanged;

            //initialize the player
            Core.Initialize();
            try
            {
                _libVLC = new LibVLC();
                
                //decrypt the video file
                var backingFile = Path.Combine(FileSystem.AppDataDirectory, "expand_dec.mp4");
                // Removes a copy left from an earlier run before decrypting to the same file name.
                if (File.Exists(backingFile))
                {
                    File.Delete(backingFile);
                }


                var seed = settings.EventHash;
                bool result = await XamEncDec.DecryptFileAsNewFile(true, FileSystem.AppDataDirectory, "", "expand.mp4", seed, "expand_dec.mp4");

                using (var media = new Media(_libVLC, backingFile))
                {
                    _mediaPlayer = new LibVLCSharp.Shared.MediaPlayer(_libVLC)
                    {
                        Media = media,
                        //disable loading hardware decode module to prevent error with media player
                        EnableHardwareDecoding = false
                    };

                    //bind media player
                    videoView.MediaPlayer = _mediaPlayer;

                    //used to countdown
                    _viewModel.EventDate = DateTime.Now.AddSeconds(30);
                }

                // The countdown is set above, so it still shows when the clip could not be decrypted.
                if (!result)
                    throw new FileNotFoundException("The clip could not be decrypted.", backingFile);
            }
            catch (Exception er)
            {
                await DisplayAlert("Error", er.Message, "Ok");
                Microsoft.AppCenter.Crashes.Crashes.TrackError(er, new System.Collections.Generic.Dictionary<string, string>() {
                    { "Page","GamePage"},
                    { "Method","StartGame"},
                    { "User", Expand.Helpers.Settings.UserId } });
            }

            //start clock
            timerRunning = true;
            counter = new Stopwatch();
            counter.Start();
            // Returning true keeps the timer running; returning false stops it.
            Device.StartTimer(TimeSpan.FromMilliseconds(1000), () => {
                try
                {
                    //stop game after time runs out
                    if (counter.ElapsedMilliseconds > 29000)
                    {
                        counter.Stop();
					    _mediaPlayer?.Stop();
					    _mediaPlayer?.Dispose();
					    videoView.MediaPlayerChanged -= MediaPlayerChanged;
					    _libVLC?.Dispose();

                        // Removes the video view from its container once the player and LibVLC
                        // have been disposed.
                        VidContainer.Children.Clear();
						// This guard and the reset below make sure AdPage is pushed only
						// once, even if another tick reaches this branch.
						if (timerRunning == false)
							return false;

						timerRunning = false;
						Device.BeginInvokeOnMainThread(async () => await Navigation.PushModalAsync(new AdPage()));
						return false;
					}

					// Remaining time is EventDate minus now; for example, 5 seconds into the round
					// EventDate is 30 seconds after start, which gives 25 seconds.
					Device.BeginInvokeOnMainThread(() => _viewModel.RemainingTime = _viewModel.EventDate.Subtract(DateTime.Now));
					if (timerRunning == false)
						return false;
					return true;
				} catch (Exception e )
                {
                    var err = e.Message;
                    return false;
                }
            });
            return true;
        }


        private void Mediaelement_MediaFailed(object sender, EventArgs e)
        {
            DisplayAlert("Error", e.ToString(), "Ok");
        }

        private void Player_Error(object sender, UXDivers.Grial.VideoPlayerErrorEventArgs e)
        {
            DisplayAlert("Error", e.Error, "Ok");
        }

        private static Action NewMethod(GameViewModel vm)
        {
            return () => vm.RemainingTime = vm.EventDate.Subtract(DateTime.Now);
        }

        /// <summary>
        /// Sets the busy flag, disables the button so the answer cannot be submitted twice, checks
        /// connectivity, then sends an AnswerGame through ExpandService. On success the button
        /// reads DONE and the entry is locked; the finally block clears IsBusy in every case.
        /// </summary>
        private async void Button_Clicked(object sender, EventArgs e)
        {
            _viewModel.IsBusy = true;
            GoButton.IsEnabled = false;

            try
            {
                if (Connectivity.NetworkAccess != NetworkAccess.Internet)
                {
                    await Application.Current.MainPage.DisplayAlert("Error", "No Internet connection detected. Your answer was not submitted.", "Ok");
                    GoButton.IsEnabled = true;
                    return;
                }

                if (elapsed == 0)
                    elapsed = counter.ElapsedMilliseconds;
                var res = new ExpandService();
                var game = new AnswerGame
                {
                    Answer = Answer.Text,
                    AnswerDuration = Convert.ToInt32(elapsed),
                    EventId = Guid.Parse(Expand.Helpers.Settings.CurrentEventId),
                    UserId = Guid.Parse(Expand.Helpers.Settings.UserId)
                };
                await res.SaveAnswer(game);

                GoButton.IsEnabled = false;
                GoButton.Text = "DONE";
                Answer.IsEnabled = false;
            }
            catch (Exception er)
            {
                await Application.Current.MainPage.DisplayAlert("Error", er.Message, "Ok");
                // The answer was not saved, so the player may try again.
                GoButton.IsEnabled = true;
                Microsoft.AppCenter.Crashes.Crashes.TrackError(er, new System.Collections.Generic.Dictionary<string, string>() {
                    { "Page","GamePage"},
                    { "Method","Go_Clicked"},
                    { "User", Expand.Helpers.Settings.UserId } });
            }
            finally
            {
                _viewModel.IsBusy = false;
            }
        }


        /// <summary>
        /// Derives bytes with PBKDF2 through Rfc2898DeriveBytes, which uses HMAC-SHA1 with this
        /// constructor. It takes the password and a Base64 salt and runs nIterations rounds. It
        /// returns nHash bytes as Base64; for example, nHash 32 gives a 44-character string.
        /// </summary>
        internal static string HashPassword(string password, string salt, int nIterations, int nHash)
        {
            //Convert salt to byte[]
            byte[] saltBytes = Convert.FromBase64String(salt);
            using (var rfc2898 = new Rfc2898DeriveBytes(password, saltBytes, nIterations))
            {
                var resHash = Convert.ToBase64String(rfc2898.GetBytes(nHash));
                return resHash;
            }
        }
    }
}
