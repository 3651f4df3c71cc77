/*
 * Tests the results page, its notifications and share icons, and the profile page by driving the
 * app through AppHost while seeding and checking data through the server's API. PlayedEvent hands
 * every caller the same Play task, so the tests that need a finished event share one server, one
 * event and one winner and loser. ShowResults gives each viewing player a fresh install, signs
 * them in and navigates Home to Results. The profile test edits the profile through the API and
 * through the page, then reads it back from the server to confirm each side sees the other's
 * change.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Expand.Helpers;
using Expand.Views;
using Host;
using Newtonsoft.Json.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;
using static Expand.Tests.TestApp;

namespace Expand.Tests
{
    public class ResultsAndProfileTests
    {
        // Two players answer a started event through the server: the first right, the second wrong.
        static Task<(string server, Player winner, Player loser)> played;

        /// <summary>
        /// The ??= stores the first Play task, so Play runs once per test run and later callers
        /// await the same result instead of registering new players and answering the event again.
        /// </summary>
        static Task<(string server, Player winner, Player loser)> PlayedEvent() => played ??= Play();

        static async Task<(string server, Player winner, Player loser)> Play()
        {
            // These arguments differ from every other test's, so Server builds a separate server
            // and no other test's registrations or answers land in this event's results.
            var server = Server("--register-in", "0", "--start-in", "502");
            var winner = await Register(server);
            var loser = await Register(server);
            // The event id comes from the winner's registration response and is sent as eventId
            // with both players' answers.
            var id = (string)(await Call(server, HttpMethod.Post, "/api/events/next/register", winner))["data"]["id"];
            await Call(server, HttpMethod.Post, "/api/events/next/register", loser);
            // The event is started only after both players have registered, and the answers are
            // posted after the start.
            await Call(server, HttpMethod.Post, "/api/events/next/start");
            await Answer(server, winner, id, "Coca-Cola", "2");
            await Answer(server, loser, id, "Pepsi", null);
            return (server, winner, loser);
        }

        // A game answer, and an ad answer unless the option is null.
        static async Task Answer(string server, Player player, string id, string brand, string option)
        {
            // The test expects an answerDuration of 5230 to show as "05.23 seconds" on the
            // winner's row.
            await Call(server, HttpMethod.Post, "/api/answers/game", player, new JObject { ["answer"] = brand, ["answerDuration"] = 5230, ["eventId"] = id, ["userId"] = player.UserId });
            if (option != null)
                await Call(server, HttpMethod.Post, "/api/answers/ad", player, new JObject { ["answer"] = option, ["answerDuration"] = 1500, ["eventId"] = id, ["userId"] = player.UserId });
        }

        static async Task ShowResults(string server, Player player)
        {
            // Each call wipes the install, so switching from winner to loser does not carry over
            // the earlier player's stored sign-in.
            NewInstall(server);
            await SignIn(player);
            await Start();
            await Shows<HomePage>();
            await AppHost.Tap("Results");
            await Shows<ResultsPage>();
        }

        [Fact]
        public async Task ResultsShowPodiumListOwnRowAndAirtime()
        {
            var (server, winner, loser) = await PlayedEvent();
            await ShowResults(server, winner);
            // The winner's own row reads "You", with the R1,000 prize and the 05.23-second time
            // from the 5230 answer duration.
            await Until(() => Visible("You") && Visible("R1,000") && Visible("05.23 seconds") && Visible(winner.Name));
            await AppHost.Tap("Airtime");
            // The winner answered the ad option, and the Airtime tab shows "Hooray" with R10 and
            // no "Eish".
            await Until(() => Visible("Hooray") && Visible("R10") && !Visible("Eish"));

            await ShowResults(server, loser);
            // The loser sees the same R1,000 podium, but no row is marked "You".
            await Until(() => Visible("R1,000") && !Visible("You"));
            await AppHost.Tap("Airtime");
            await Until(() => Visible("Eish") && !Visible("Hooray"));
        }

        [Fact]
        public async Task ResultsWithNoneOfflineAndRefresh()
        {
            // A server of its own with no answered event, so Results starts out empty.
            var server = Server("--register-in", "0", "--start-in", "503");
            var player = await Register(server);
            await ShowResults(server, player);
            await Until(() => Visible("No results to show"));

            await AppHost.Tap("Home");
            await Shows<HomePage>();
            // Offline must be switched back before the API calls below, or the later refresh would
            // hit the same alert.
            Connectivity.Offline = true;
            await AppHost.Tap("Results");
            await Alert("No Internet connection detected");
            Connectivity.Offline = false;

            await Call(server, HttpMethod.Post, "/api/events/next/register", player);
            await Call(server, HttpMethod.Post, "/api/events/next/start");
            // A wrong brand with no score of anyone's, but the ad's question answered right, wins airtime.
            var id = (string)(await Call(server, HttpMethod.Get, "/api/results", player))["eventId"];
            await Answer(server, player, id, "Pepsi", "2");
            // Without the pull the page keeps showing the empty state loaded before the answer.
            await AppHost.Pull();
            await AppHost.Tap("Airtime");
            await Until(() => Visible("Hooray") && !Visible("No results to show"));
        }

        [Fact]
        public async Task NotificationAndShareIcons()
        {
            var (server, winner, _) = await PlayedEvent();
            await ShowResults(server, winner);
            await AppHost.Tap("NotificationIcon");
            await Shows<NotificationsPage>();
            // Looks through the items of every element for one whose texts include the message;
            // this text writes the prize as "R1000" with no comma, unlike the results page.
            await Until(() => AppHost.Elements().SelectMany(AppHost.Items).Any(i => i.Texts.Contains("You placed 1 and won R1000.")));
            await AppHost.Run(() => AppHost.CurrentPage.Navigation.PopAsync());
            await Shows<ResultsPage>();

            // Share writes its text and the image path to the console, and the path is share.png
            // in the app data directory that NewInstall set.
            await TapPrints("ShareIcon", "[Share] I won on #Expand " + Path.Combine(FileSystem.AppDataDirectory, "share.png"));
        }

        /// <summary>
        /// Single throws unless exactly one picker carries the title.
        /// </summary>
        static Picker Picker(string title) => AppHost.Elements().OfType<Picker>().Single(p => p.Title == title);

        [Fact]
        public async Task ProfileLoadsEditsSavesAndRefreshes()
        {
            // The fresh player keeps this profile apart from other tests that use Default.
            var server = Default;
            NewInstall(server);
            var player = await SignedIn(server);
            var profile = (JObject)await Call(server, HttpMethod.Get, "/api/profile/" + player.UserId, player);
            // The test expects the stored age value 2 to show as "25-34" and a gender value of 99
            // to leave the Gender picker with nothing selected.
            profile["age"] = 2;
            profile["gender"] = 99;
            await Call(server, HttpMethod.Put, "/api/profile", player, profile);
            await Start();
            await Shows<HomePage>();
            await AppHost.Tap("Profile");
            await Shows<ProfilePage>();
            // ElementAtOrDefault returns null while SelectedIndex is still -1, before the page has
            // loaded the profile.
            await Until(() => Picker("Age").Items.ElementAtOrDefault(Picker("Age").SelectedIndex) == "25-34" && Picker("Gender").SelectedItem == null);

            await AppHost.Type("Suburb", "Soweto");
            await AppHost.Run(() => Picker("Province").SelectedIndex = 1);
            await AppHost.Tap("Save");
            // Waiting for IsBusy to clear makes sure the save has reached the server before it is
            // read back.
            await Until(() => !((ProfilePage)AppHost.CurrentPage).IsBusy);
            var saved = await Call(server, HttpMethod.Get, "/api/profile/" + player.UserId, player);
            Assert.Equal("Soweto", (string)saved["suburb"]);
            // The page saves the lookup key of the chosen province, not its position in the
            // picker.
            Assert.Equal(Settings.Config.Lookups.Province[1].Key, (int)saved["province"]);

            // This reuses the profile first fetched above, so the PUT replaces the suburb and
            // province the page just saved.
            profile["suburb"] = "Khayelitsha";
            await Call(server, HttpMethod.Put, "/api/profile", player, profile);
            await AppHost.Pull();
            await Until(() => Visible("Khayelitsha"));

            // After the stored token is replaced, the next save comes back as an alert with "401".
            await Settings.AccessTokenSet("expired");
            await AppHost.Tap("Save");
            await Alert("401");
        }
    }
}
