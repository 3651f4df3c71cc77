/*
 * Shared helpers for the app tests: starting servers, resetting an install, registering and
 * signing in players, calling the API and waiting on the UI. Servers are kept in a static
 * dictionary and stay running for the rest of the test run, and the phones counter and Console
 * output are also shared, which is why parallel test runs are switched off for the assembly. A
 * typical test calls NewInstall, then Register or SignedIn, then Start, then waits with Shows,
 * Until or Alert.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Expand.Helpers;
using Host;
using Newtonsoft.Json.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Expand.Tests
{
    /// <summary>
    /// Fields are filled by Register: the phone and password that sign in, and the token and user
    /// id that the identity server returns.
    /// </summary>
    public class Player
    {
        public string Phone, Password, UserId, Token, Name;
    }

    // Runs the app under the stand-in host against in-process server stand-ins on free loopback ports.
    public static class TestApp
    {
        /// <summary>
        /// Maps the space-joined arguments to each running server's base URL.
        /// </summary>
        static readonly Dictionary<string, string> servers = new Dictionary<string, string>();
        static readonly HttpClient http = new HttpClient();
        /// <summary>
        /// The counter is appended to phone numbers and names, so players made in the same clock
        /// tick still differ.
        /// </summary>
        static int phones;

        // One server per set of arguments, started on first use.
        public static string Server(params string[] args)
        {
            // Argument order is part of the key, so the same flags in another order start a second
            // server.
            var key = string.Join(" ", args);
            if (!servers.TryGetValue(key, out var url))
            {
                // Port 0 lets the operating system pick a free port, so the real address is read
                // from app.Urls after the start.
                var app = ServerApp.Build(new[] { "--urls", "http://127.0.0.1:0" }.Concat(args).ToArray());
                app.StartAsync().GetAwaiter().GetResult();
                servers[key] = url = app.Urls.First();
            }
            return url;
        }

        // The first event of the data file starts before the second one's registration opens.
        public static string Default => Server("--register-in", "0", "--start-in", "500");

        // A new install pointed at the server: empty app data, online, no alerts yet.
        public static void NewInstall(string server)
        {
            // Every call creates a new temporary directory for app data, so files from an earlier
            // install are not seen.
            Environment.SetEnvironmentVariable("ESSENTIALS_APPDATA_DIR", Directory.CreateTempSubdirectory("expand").FullName);
            Environment.SetEnvironmentVariable("PUBNUB_ORIGIN", server);
            // Start fetches its config from this URL.
            Preferences.Set("ConfigUrl", server + "/api/config.json");
            Connectivity.Offline = false;
            // Clearing alerts keeps Alert from matching one raised by an earlier install.
            AppHost.Alerts.Clear();
        }

        public static Task<Application> Start() => AppHost.Start(() => new App());

        public static async Task<Player> Register(string server)
        {
            const string password = "secret1";
            // phones++ appends the old value and then increments it, so with ticks ending in
            // 1234567 and a counter of 0 the phone is 0812345670, while the name below uses the
            // new value and becomes "Test Player1".
            var player = new Player { Phone = "08" + DateTime.UtcNow.Ticks % 10000000 + phones++, Password = password };
            var body = new JObject { ["firstName"] = "Test", ["lastName"] = "Player" + phones, ["password"] = password, ["phoneNumber"] = player.Phone };
            player.Name = "Test Player" + phones;
            await Call(server, HttpMethod.Post, "/api/profile/register", null, body);
            // A password grant to the identity server returns the access token and user id kept on
            // the player.
            var token = JObject.Parse(await (await http.PostAsync(server + "/identity/connect/token", new FormUrlEncodedContent(new Dictionary<string, string>
            {
                { "grant_type", "password" }, { "username", player.Phone }, { "password", password }
            }))).Content.ReadAsStringAsync());
            player.Token = (string)token["access_token"];
            player.UserId = (string)token["user_id"];
            return player;
        }

        // A registered player whose sign-in is stored as the login page stores it.
        public static async Task<Player> SignedIn(string server) => await SignIn(await Register(server));

        /// <summary>
        /// Writes the token, a 24-hour expiry and the user id into Settings, so the next Start
        /// opens Home without going through the login page.
        /// </summary>
        public static async Task<Player> SignIn(Player player)
        {
            await Settings.AccessTokenSet(player.Token);
            Settings.AccessTokenExpiration = DateTime.UtcNow.AddHours(24);
            Settings.UserId = player.UserId;
            return player;
        }

        /// <summary>
        /// Adds a bearer token only when a player is given and a JSON body only when one is given;
        /// an empty response gives null, and any other is parsed as JSON.
        /// </summary>
        public static async Task<JToken> Call(string server, HttpMethod method, string path, Player player = null, JToken body = null)
        {
            var request = new HttpRequestMessage(method, server + path);
            if (player != null)
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", player.Token);
            if (body != null)
                request.Content = new StringContent(body.ToString(), System.Text.Encoding.UTF8, "application/json");
            var text = await (await http.SendAsync(request)).Content.ReadAsStringAsync();
            return text.Length == 0 ? null : JToken.Parse(text);
        }

        // Taps what the key names and waits until the stand-ins print the expected line.
        public static async Task TapPrints(string key, string expected)
        {
            // Console output is captured for the tap and restored in finally, so a timeout does
            // not leave it redirected.
            var output = new StringWriter();
            var console = Console.Out;
            Console.SetOut(output);
            try
            {
                await AppHost.Tap(key);
                await Until(() => output.ToString().Contains(expected));
            }
            finally
            {
                Console.SetOut(console);
            }
        }

        /// <summary>
        /// Waits up to 15 seconds unless a timeout is given.
        /// </summary>
        public static Task Until(Func<bool> condition, int timeoutMs = 15000) => AppHost.WaitUntil(condition, timeoutMs);

        public static Task Shows<T>(int timeoutMs = 15000) where T : Page => Until(() => AppHost.CurrentPage is T, timeoutMs);

        public static Task Alert(string text, int timeoutMs = 15000) => AppHost.WaitForAlert(text, timeoutMs);

        /// <summary>
        /// True when AppHost finds at least one element showing the text.
        /// </summary>
        public static bool Visible(string text) => AppHost.Find(text).Any();

    }
}
