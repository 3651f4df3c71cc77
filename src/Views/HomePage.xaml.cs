/*
 * Runs the game's home screen. On first appearance it loads the dashboard view model and asks for
 * storage read and write permission, and taps on dashboard squares open a link or another page.
 * Tapping the timer button registers the user for an event with the service, subscribes to a
 * PubNub channel and starts a one-second countdown bound to the button text. The countdown ends by
 * showing "YOU'RE IN". Separately, a start message on the channel stores the event hash, question
 * and options in settings and opens the game page. Errors are shown in an alert and reported to
 * App Center Crashes with the page, method and user.
 */
using Microsoft.AppCenter.Analytics;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamanimation;
using PubnubApi;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Crashes;

namespace Expand.Views
{ 
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class HomePage : ContentPage
	{
		/// <summary>
		/// Shared by the bindings, the countdown in StartGame and the PubNub message handler, which
		/// disposes it when the game opens.
		/// </summary>
		DashboardCarouselViewModel viewModel;
		/// <summary>
		/// Set only after the data load and both permission requests succeed, so a failure in any
		/// of them makes the next appearance retry all three.
		/// </summary>
		private bool isLoaded;
        /// <summary>
        /// Held in a field so a later registration can disconnect the previous client before
        /// replacing it.
        /// </summary>
        private Pubnub pubnub;
        public HomePage()
		{	
		    InitializeComponent();
			this.BindingContext = viewModel = new DashboardCarouselViewModel();
            // Gives the view model the button whose text the countdown drives.
            viewModel.Button = TimerButton;
            DeviceDisplay.KeepScreenOn = false;
            Analytics.TrackEvent("Home");         
		}
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            try
            {
                // OnAppearing runs each time the page comes back into view, for example after a
                // modal closes, so the load is done only once.
                if (isLoaded)
                    return;

                await viewModel.LoadData();
                await CheckAndRequestRead();
                await CheckAndRequestWrite();
                isLoaded = true;
            }
            catch (Exception ex)
            {
                await DisplayAlert("Error", ex.Message, "Ok");

                var properties = new Dictionary<string, string>
                {
                    { "Page", "HomePage"},
                    { "Method", "Permissions"},
                    { "User", Helpers.Settings.UserId}
                };
                Crashes.TrackError(ex, properties);
            }
        }

        /// <summary>
        /// Returns the final status without throwing on refusal, and the caller ignores the result,
        /// so a refused permission does not stop the page from loading.
        /// </summary>
        public async Task<PermissionStatus> CheckAndRequestRead()
        {
            PermissionStatus status = await Permissions.CheckStatusAsync<Permissions.StorageRead>();

            if (status == PermissionStatus.Granted)
                return status;

            // On iOS a denied permission is not requested again; the user only gets the
            // explanation and the Denied status is returned.
            if (status == PermissionStatus.Denied && DeviceInfo.Platform == DevicePlatform.iOS)
            {
                await DisplayAlert(
                    "Access",
                    "Expand requires access to your storage to function. Please allow this permission to play Expand",
                    "Ok");
                return status;
            }

            // True only on Android after an earlier refusal, so the explanation is shown before
            // the system prompt appears again.
            if (Permissions.ShouldShowRationale<Permissions.StorageRead>())
            {
                await DisplayAlert(
                    "Access",
                    "Expand requires access to your storage to function. Please allow this permission to play Expand",
                    "Ok");
            }

            status = await Permissions.RequestAsync<Permissions.StorageRead>();

            return status;
        }
        /// <summary>
        /// Follows the same steps as CheckAndRequestRead, applied to the storage-write permission.
        /// </summary>
        public async Task<PermissionStatus> CheckAndRequestWrite()
        {
            PermissionStatus status = await Permissions.CheckStatusAsync<Permissions.StorageWrite>();

            if (status == PermissionStatus.Granted)
                return status;

            if (status == PermissionStatus.Denied && DeviceInfo.Platform == DevicePlatform.iOS)
            {
                await DisplayAlert(
                    "Access",
                    "Expand requires access to your storage to function. Please allow this permission to play Expand",
                    "Ok");
                return status;
            }

            if (Permissions.ShouldShowRationale<Permissions.StorageWrite>())
            {
                await DisplayAlert(
                    "Access",
                    "Expand requires access to your storage to function. Please allow this permission to play Expand",
                    "Ok");
            }

            status = await Permissions.RequestAsync<Permissions.StorageWrite>();

            return status;
        }
        private async void Square_Tapped(object sender, EventArgs e)
        {

            var ee = e as TappedEventArgs;
               if (ee.Parameter == null) return;
            NavigationItemDataWithCommand com = null;

            // Any other parameter type leaves com null, and the tap is ignored.
            if (ee.Parameter  is NavigationItemDataWithCommand ) com= ee.Parameter as NavigationItemDataWithCommand;

            if (com == null) return;
            // Tracking failures are swallowed so that a failed tracking call never blocks the
            // navigation below.
            try
            {
                Analytics.TrackEvent("Square_Tapped");
                Services.ExpandService service = new Services.ExpandService();
                await service.SquareTracking(com.Id);
            }
            catch { }
            // A square with a link opens the browser and skips the switch entirely.
            if (!string.IsNullOrEmpty(com.Link))
            {
                await OpenBrowser(com.Link);
                return;
            }
            // The switch matches the parameter's string form; "stats", "social" and unmatched
            // values do nothing, "artist" pushes a normal page and "results" pushes a modal one.
            switch (ee.Parameter.ToString())
            {
                case "artist":
                    await Navigation.PushAsync(new RichAboutPage());
                    break;
                case "results":
                    await Navigation.PushModalAsync(new ResultsPage());
                    break;
                case "stats":
                    break;
                case "social":
                    break;
                default:
                    break;
            }
        }
        public async Task OpenBrowser(string link)
        {
            try
            {
                if (string.IsNullOrEmpty(link))
                    return;

                // A malformed link makes the Uri constructor throw, which lands in the catch and
                // shows the generic browser error.
                await Browser.OpenAsync(new Uri(link), BrowserLaunchMode.SystemPreferred);
            }
            catch (Exception ex)
            {
                await DisplayAlert("Error", "Error opening the link in your browser.", "Ok");
                var properties = new Dictionary<string, string>
                {
                    { "Page", "HomePage"},
                    { "Method", "OpenBrowser"},
                    { "User", Helpers.Settings.UserId}
                };
                Crashes.TrackError(ex, properties);
            }
        }
        private async void ShareIcon_Tapped(object sender, EventArgs e)
        {
            await ShareFile("I won R4,000 for free by playing Expand");
        }
        public async Task ShareFile(string text)
        {
            try
            {
                string fileName = "share.png";
                string file = Path.Combine(FileSystem.AppDataDirectory, fileName);
                // The using declaration keeps the package stream open until the method ends, after
                // the copy and share have run.
                using var package = await FileSystem.OpenAppPackageFileAsync("share.png");
                // The packaged size is compared with the copied file's size to decide whether the
                // copy is stale.
                var s = package.Length;
                bool exists = File.Exists(file);
                // A share needs a file on the device, so the packaged image is copied out when the
                // copy is missing or differs in size.
                if (!exists || new FileInfo(file).Length != s)
                    using (var copy = File.Create(file))
                        await package.CopyToAsync(copy);
                var o = new ShareFileRequest
                {
                    File = new ShareFile(file)
                };
                o.Title = "I won on #Expand";
                await Share.RequestAsync(o);
            }
            catch (Exception ex)
            {
                await DisplayAlert("Error", ex.Message, "Ok");
                Crashes.TrackError(ex, new Dictionary<string, string>
                {
                    { "Page", "HomePage"},
                    { "Method", "ShareFile"},
                    { "User", Helpers.Settings.UserId}
                });
            }
        }
       
        private async void TimerButton_Clicked(object sender, EventArgs e)
        {
            try
			{
                // Registration and the live channel both need the network, so play is refused
                // before any service call.
                if (Connectivity.NetworkAccess != NetworkAccess.Internet)
                {
                    await Application.Current.MainPage.DisplayAlert("Error", "Your internet connection is offline. You will not be able to play.", "Ok");
                    return;
                }
                Services.ExpandService service = new Services.ExpandService();
                var result = await service.RegisterEvent();
                // On failure the stored event hash is cleared, and the first service message is
                // both logged and shown.
                if (!result.Succeeded)
                {
                    Helpers.Settings.EventHash = string.Empty;
                    TimerButton.Text = "Error";

                    var properties = new Dictionary<string, string>
                    {
                        { "Page", "HomePage"},
                        { "Method", "TimerButton_Clicked"},
                        { "User", Helpers.Settings.UserId}
                    };
                    Crashes.TrackError(new Exception("Registration error. " + result.Messages[0]), properties);

                    await DisplayAlert("Error", result.Messages[0], "Ok");
                    return;
                }
                // Order matters here: the view model registers first, then the channel
                // subscription opens so the start message is not missed, then the countdown
                // starts. The timer button and the register shortcut are disabled afterwards so
                // the same tap cannot be repeated.
                viewModel.HackStartIsEnabled = true;
                viewModel.Register();
                RegisterPubNub();
                StartGame();
                viewModel.TimerButtonIsEnabled = false;
                viewModel.HackRegIsEnabled = false;
            }
            catch (Exception ex)
            {
                await DisplayAlert("Error", ex.Message, "Ok");
                var properties = new Dictionary<string, string>
                    {
                        { "Page", "HomePage"},
                        { "Method", "Permissions"},
                        { "User", Helpers.Settings.UserId}
                    };
                Crashes.TrackError(ex, properties);
            }
        }

        private void RegisterPubNub()
        {
            // A client left from an earlier tap is disconnected, so one start message opens one game.
            pubnub?.Disconnect<string>();
            var pnConfiguration = new PNConfiguration();
            {
                pnConfiguration.SubscribeKey = "YOUR_PUBNUB_SUBSCRIBE_KEY";
                pnConfiguration.Uuid = Helpers.Settings.UserId;
                pnConfiguration.ReconnectionPolicy = PNReconnectionPolicy.EXPONENTIAL;
            };
            pubnub = new Pubnub(pnConfiguration);

            // The listener takes three handlers: message, presence (ignored here) and status.
            pubnub.AddListener(new SubscribeCallbackExt
            (
                delegate (Pubnub pnObj, PNMessageResult<object> pubMsg)
                {
                    if (pubMsg != null)
                    {
                        string received = pubMsg.Message.ToString();
                        // The message is expected as a JSON object of strings with the keys hash,
                        // question and options, read on the next lines.
                        var parsedContent = pubnub.JsonPluggableLibrary.DeserializeToObject<Dictionary<string, string>>(received);                       
                        Helpers.Settings.EventHash = parsedContent["hash"];
                        Helpers.Settings.Question = parsedContent["question"];                        
                        Helpers.Settings.QuestionsConfig = parsedContent["options"];
                        // Disconnecting after the first start message means later messages on the
                        // channel cannot open a second game page.
                        pubnub.Disconnect<string>();
                        viewModel.Dispose();
                        // UI navigation must run on the main thread, so the push is marshalled
                        // there from the callback.
                        Device.InvokeOnMainThreadAsync(async () =>
                        {
                            await Application.Current.MainPage.Navigation.PushModalAsync(new GamePage());
                        });

                    }
                },
                delegate (Pubnub pnObj, PNPresenceEventResult presenceEvnt)
                {
                },
                delegate (Pubnub pnObj, PNStatus pnStatus)
                {
                    var a = pnStatus.Category;
                    // Both connection categories only warn the user; the reconnection policy set
                    // above handles the reconnect attempts.
                    if(pnStatus.Category == PNStatusCategory.PNNetworkIssuesCategory)
                    {                     
                        Device.InvokeOnMainThreadAsync(async () =>
                        {
                          await DisplayAlert("Error", "Your internet connection is unstable. This will impact your game play.", "Ok");
                        });
                    }
                    if (pnStatus.Category == PNStatusCategory.PNUnexpectedDisconnectCategory)
                    {
                        Device.InvokeOnMainThreadAsync(async () =>
                        {
                            await DisplayAlert("Error", "Your internet connection is offline. You will not be able to play.", "Ok");
                        });
                    }
                }
            ));
            // Subscribing is the last step, after the listener is attached, so no message arrives
            // before a handler exists.
            pubnub.Subscribe<string>().Channels(new string[] { "expand.event" }).Execute();
        }

        
        private async void HackButon_Clicked(object sender, EventArgs e)
        {
            // Shortens the registration countdown so it ends three seconds from now.
            viewModel.remainingRegisterSeconds = 3;
            viewModel._dtRegister = DateTime.UtcNow.AddSeconds(3);           

        }

        private void GippoTime()
        {
        }

        private void HackStart_Clicked(object sender, EventArgs e)
        {           
            // The running timer compares elapsed whole seconds against remainingGameSeconds. If
            // the stopwatch already shows more than 4 seconds, the countdown therefore ends on the
            // next tick.
            viewModel.remainingGameSeconds = 4;
            viewModel._dtStart = DateTime.UtcNow.AddSeconds(4);
            viewModel.HackStartIsEnabled = false;
        }
        internal void StartGame()
        {
            // Formats a TimeSpan as days:hours:minutes:seconds. Custom TimeSpan formats omit the
            // sign, so the negative value computed below displays as a plain count.
            Binding binding = new Binding
            {
                Path = "RemainingTimeRegister",
                StringFormat = "{0:dd}:{0:hh}:{0:mm}:{0:ss}",
            };
            this.TimerButton.BackgroundColor = Color.FromHex("#EAEAF2");
            this.TimerButton.SetBinding(Button.TextProperty, binding);
            viewModel.timerRunning = true;

            // A stopwatch from an earlier countdown is stopped before it is replaced.
            if (viewModel.counter != null)
                viewModel.counter.Stop();

            viewModel.counter = new Stopwatch();
            viewModel.counter.Start();
            // Convert.ToInt32 rounds the seconds left to the event start to the nearest whole
            // number: for example, 9.6 seconds becomes 10.
            viewModel.remainingGameSeconds = Convert.ToInt32(viewModel._dtStart.Subtract(DateTime.UtcNow).TotalSeconds);
            Helpers.Settings.CurrentEventId = viewModel._nextEvent.id;
            Device.StartTimer(TimeSpan.FromMilliseconds(1000), () =>
            {

                // Integer division gives whole seconds. With remainingGameSeconds = 10, the timer
                // stops on the tick where 11 seconds have passed, one tick after the display
                // reaches zero.
                if ((viewModel.counter.ElapsedMilliseconds / 1000) > viewModel.remainingGameSeconds)
                {
                    viewModel.counter.Stop();
                    viewModel.timerRunning = false;
                    viewModel._registerEnabled = true;                    
                    viewModel.Dispose();
                    Device.InvokeOnMainThreadAsync(async () =>
                    {                        
                        this.TimerButton.Text = "YOU'RE IN";
                    });
                    

                    return false;
                }
                // This reduces to elapsed minus remaining seconds. With remaining 10 and 3 seconds
                // elapsed, the value is -7 s, which displays as 00:00:00:07.
                viewModel.RemainingTimeRegister =
                    viewModel._dtStart.Subtract(
                        viewModel._dtStart.AddSeconds(
                            viewModel.remainingGameSeconds + ((viewModel.counter.ElapsedMilliseconds / 1000) * -1)));

                // Returning false stops Device.StartTimer, so clearing timerRunning elsewhere also
                // ends this loop.
                if (!viewModel.timerRunning)
                    return false;

                return true;
            });
        }
    }    
}
