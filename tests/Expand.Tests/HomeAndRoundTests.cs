/*
 * End-to-end tests cover the home page and a game round, each against a test server started with
 * its own --register-in and --start-in arguments, or against the Default server. Home installs
 * fresh, signs a player in, starts the app and waits for the home page. It returns the Player
 * whose token the direct server calls use later. The tests steer the app through AppHost taps and
 * typing, and the server through Call. They switch the static Connectivity.Offline flag of the
 * Essentials stub to make the app see no connection, and set it back afterwards.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Expand.Helpers;
using Expand.Views;
using Host;
using LibVLCSharp.Forms.Shared;
using LibVLCSharp.Shared;
using Newtonsoft.Json.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;
using static Expand.Tests.TestApp;

namespace Expand.Tests
{
    public class HomeAndRoundTests
    {
        /// <summary>
        /// The button is looked up by name on whatever page is current at each call, so it follows
        /// the app from page to page.
        /// </summary>
        static Button TimerButton() => AppHost.CurrentPage.FindByName<Button>("TimerButton");

        static async Task<Player> Home(string server)
        {
            NewInstall(server);
            var player = await SignedIn(server);
            await Start();
            await Shows<HomePage>();
            await Until(() => Visible("Meet the artist"));
            return player;
        }

        [Fact]
        public async Task HomeCountsDownToRegistrationAndRegShortensIt()
        {
            await Home(Server("--register-in", "300", "--start-in", "599"));
            // Three dashboard headers and a timer text starting with "00:0" show the countdown is
            // running. While it runs, the button stays disabled.
            await Until(() => Visible("Meet the artist") && ((DashboardCarouselViewModel)AppHost.CurrentPage.BindingContext).Headers?.Count == 3 && TimerButton().Text.StartsWith("00:0"));
            Assert.False(await AppHost.Run(() => TimerButton().IsEnabled));

            // Tapping REG must turn the countdown into an enabled REGISTER button within the
            // longer wait of 8000 passed to Until.
            await AppHost.Tap("REG");
            await Until(() => TimerButton().Text == "REGISTER" && TimerButton().IsEnabled, 8000);
        }

        [Fact]
        public async Task RegistrationOfflineOrRefusedShowsItsAlert()
        {
            var server = Server("--register-in", "0", "--start-in", "500");
            var player = await Home(server);
            await Until(() => TimerButton().Text == "REGISTER");

            // With Offline set, the Essentials stub reports NetworkAccess.None, and the app
            // answers with the offline alert.
            Connectivity.Offline = true;
            // The button is tapped by its current text, which is read through AppHost.Run.
            await AppHost.Tap(await AppHost.Run(() => TimerButton().Text));
            await Alert("Your internet connection is offline. You will not be able to play.");
            // Offline is static and shared by all tests, so it is cleared before the next step
            // needs the network.
            Connectivity.Offline = false;

            // Registering the same player directly on the server makes the app's own registration
            // a duplicate. The app reports this with the alert below and an Error button text.
            await Call(server, HttpMethod.Post, "/api/events/next/register", player);
            await AppHost.Tap(await AppHost.Run(() => TimerButton().Text));
            await Alert("You are already registered for this event");
            Assert.Equal("Error", await AppHost.Run(() => TimerButton().Text));
        }

        [Fact]
        public async Task SquaresAndShareIconOpenTheirTargetsAndTapsAreTracked()
        {
            var server = Server("--register-in", "0", "--start-in", "504");
            await Home(server);
            await TapPrints("Game guide", "[Browser] https://example.com/how-to-play");
            // The Share stub prints the title, a space and the file's full path, here share.png in
            // the app data folder.
            await TapPrints("ShareIcon", "[Share] I won on #Expand " + Path.Combine(FileSystem.AppDataDirectory, "share.png"));

            await AppHost.Tap("Meet the artist");
            await Shows<RichAboutPage>();
            await AppHost.Run(() => AppHost.CurrentPage.Navigation.PopAsync());
            await Shows<HomePage>();

            await AppHost.Tap("Last results");
            await Shows<ResultsPage>();

            var player = await Register(server);
            // A freshly registered player reads notice 1's count from the track endpoint, and 2 is
            // expected after the taps above.
            var count = (int)(await Call(server, HttpMethod.Post, "/api/home/notices/1/track", player))["count"];
            Assert.Equal(2, count);
        }

        // A whole round: register, start message, clip and answer, ad, question and answer, results.
        [Fact]
        public async Task RoundRunsFromRegistrationToResults()
        {
            var server = Server("--register-in", "0", "--start-in", "501");
            var player = await Home(server);
            await Until(() => TimerButton().Text == "REGISTER");
            await AppHost.Tap(await AppHost.Run(() => TimerButton().Text));
            // After registering, the ad file must appear in app data and the stored ad duration
            // must be 5.
            await Until(() => File.Exists(Path.Combine(FileSystem.AppDataDirectory, "expandad.mp4")));
            Assert.Equal(5, Settings.CurrentEventAdDuration);

            await AppHost.Tap("PLAY");
            await Until(() => TimerButton().Text == "YOU'RE IN", 10000);
            // The round starts only when the test posts the server's start call, which must bring
            // up the game page.
            await Call(server, HttpMethod.Post, "/api/events/next/start");
            await Shows<GamePage>();
            Assert.Equal("Which drink was in the ad?", Settings.Question);
            await Until(() => File.Exists(Path.Combine(FileSystem.AppDataDirectory, "expand_dec.mp4")));
            // Ended is accepted too, so a short clip that finishes before the check still passes.
            await Until(() => AppHost.CurrentPage.FindByName<VideoView>("videoView").MediaPlayer?.State is VLCState.Playing or VLCState.Ended);

            await AppHost.Type("Answer here.", "coca-cola");
            await AnswerAfterARefusal(player);

            await Shows<AdPage>(35000);
            await Until(() => File.Exists(Path.Combine(FileSystem.AppDataDirectory, "expandad_dec.mp4")));
            await Shows<QuestionPage>(10000);
            Assert.True(Visible("Which drink was in the ad?"));
            await AppHost.Tap("Cola");
            await AnswerAfterARefusal(player);

            await Shows<ResultsPage>(15000);
            var results = await Call(server, HttpMethod.Get, "/api/results", player);
            // The server's results must place this player first and report the airtime hooray. The
            // page must show the player's row and the R1,000 text.
            Assert.Equal(1, (int)results["you"]["position"]);
            Assert.True((bool)results["airtime"]["hooray"]);
            await Until(() => Visible("You") && Visible("R1,000"));
        }

        // The server refuses the first GO; the button comes back and the second GO is saved.
        static async Task AnswerAfterARefusal(Player player)
        {
            // Clearing the alerts first means only an alert raised by this GO can satisfy the wait
            // for "401".
            AppHost.Alerts.Clear();
            // The token "expired" is swapped in before the first GO, and the player's real token
            // is restored before the second.
            await Settings.AccessTokenSet("expired");
            await AppHost.Tap("GO");
            await Alert("401");
            await Until(() => AppHost.CurrentPage.FindByName<Button>("GoButton").IsEnabled);
            await Settings.AccessTokenSet(player.Token);
            await AppHost.Tap("GO");
            await Until(() => Visible("DONE"));
        }

        [Fact]
        public async Task MissingClipAndAdShowAnErrorAndTheRoundGoesOn()
        {
            await Home(Default);
            Settings.CurrentEventAdDuration = 1;
            // Nothing in this test downloads a clip or ad, so each page pushed here must report
            // that it could not decrypt.
            await AppHost.Run(() => AppHost.App.MainPage.Navigation.PushModalAsync(new GamePage()));
            await Alert("The clip could not be decrypted.");
            await AppHost.Run(() => AppHost.App.MainPage.Navigation.PushModalAsync(new AdPage()));
            await Alert("The ad could not be decrypted.");
            await Shows<QuestionPage>(10000);
        }

        [Fact]
        public async Task GameWithWrongHashStillCountsDownAndOfflineAnswerCanBeRetried()
        {
            var server = Server("--register-in", "0", "--start-in", "500");
            var player = await Home(server);
            // The player is registered directly and the event's clip is fetched with the player's
            // bearer token. The clip is then saved as expand.mp4, next to a hash that does not
            // match the event.
            var next = await Call(server, HttpMethod.Post, "/api/events/next/register", player);
            var clip = await new HttpClient { DefaultRequestHeaders = { Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", player.Token) } }
                .GetByteArrayAsync(server + "/api/events/" + next["data"]["id"] + "/clip");
            File.WriteAllBytes(Path.Combine(FileSystem.AppDataDirectory, "expand.mp4"), clip);
            Settings.EventHash = "not the event hash";
            Settings.CurrentEventId = (string)next["data"]["id"];

            await AppHost.Run(() => AppHost.App.MainPage.Navigation.PushModalAsync(new GamePage()));
            await Shows<GamePage>();
            // Despite the mismatched hash, the game page's countdown must still run, with more
            // than 20 seconds left.
            await Until(() => (AppHost.CurrentPage.BindingContext as ViewModels.GameViewModel).RemainingTime.TotalSeconds > 20);

            Connectivity.Offline = true;
            await AppHost.Type("Answer here.", "Nike");
            await AppHost.Tap("GO");
            await Alert("No Internet connection detected. Your answer was not submitted.");
            // After the offline alert, the GO button must be enabled again so the answer can be
            // sent once more.
            await Until(() => AppHost.CurrentPage.FindByName<Button>("GoButton").IsEnabled);
            Connectivity.Offline = false;
        }
    }
}
