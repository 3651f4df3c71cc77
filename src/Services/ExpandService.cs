/*
 * Wraps the app's REST API over one shared HttpClient: each call builds a request against
 * Settings.RootApiUrl plus a relative path, adds the stored access token as a Bearer header when
 * there is one, sends any body as JSON and throws on a non-success status. Send deserializes the
 * reply with Json.NET and SendText returns it raw, while the profile calls also cache the raw JSON
 * in Settings.Profile. GetNextEvent turns a 404 into null, and GetEventFile returns raw bytes.
 */
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Expand.Helpers;
using Expand.Models.Api.Response;
using Expand.ViewModels.Api;
using Newtonsoft.Json;

namespace Expand.Services
{
    public class ExpandService
    {
        /// <summary>
        /// Static, so every ExpandService instance reuses the same client even though the view
        /// models create a new service per load.
        /// </summary>
        static readonly HttpClient client = new HttpClient();

        public Task<Result<bool>> CreateProfile(RegisterRequest request) => Send<Result<bool>>(HttpMethod.Post, "profile/register", request);

        public async Task<UserProfile> GetProfile(string userId)
        {
            // The profile is cached as JSON in Settings.Profile until a refresh clears it; another
            // user's cached profile is not used.
            var cached = string.IsNullOrEmpty(Settings.Profile) ? null : JsonConvert.DeserializeObject<UserProfile>(Settings.Profile);
            if (cached?.UserId == userId)
                return cached;
            // Stores the server's JSON as it came, replacing any other user's cached profile.
            Settings.Profile = await SendText(HttpMethod.Get, "profile/" + userId);
            return JsonConvert.DeserializeObject<UserProfile>(Settings.Profile);
        }

        public async Task<UserProfile> SetProfile(UserProfile profile)
        {
            // The server's reply to the update becomes the cached profile, so a later GetProfile
            // for the same user skips the network.
            Settings.Profile = await SendText(HttpMethod.Put, "profile", profile);
            return JsonConvert.DeserializeObject<UserProfile>(Settings.Profile);
        }

        public Task<List<NavigationItemDataWithCommand>> GetNotices() => Send<List<NavigationItemDataWithCommand>>(HttpMethod.Get, "home/notices");

        public Task<List<HeaderItem>> GetHeaders() => Send<List<HeaderItem>>(HttpMethod.Get, "home/headers");

        /// <summary>
        /// The reply body is read and dropped; only a failing status reaches the caller, as an
        /// exception.
        /// </summary>
        public Task SquareTracking(string id) => SendText(HttpMethod.Post, $"home/notices/{id}/track");

        public async Task<NextEvent> GetNextEvent()
        {
            using (var response = await Request(HttpMethod.Get, "events/next"))
            {
                // Checked before EnsureSuccessStatusCode so a missing event gives null instead of
                // throwing, which hides the home page's countdown.
                if (response.StatusCode == HttpStatusCode.NotFound)
                    return null;
                response.EnsureSuccessStatusCode();
                return JsonConvert.DeserializeObject<NextEvent>(await response.Content.ReadAsStringAsync());
            }
        }

        public Task<Result<NextEvent>> RegisterEvent() => Send<Result<NextEvent>>(HttpMethod.Post, "events/next/register");

        public async Task<byte[]> GetEventFile(string eventId, string kind)
        {
            using (var response = await Request(HttpMethod.Get, $"events/{eventId}/{kind}"))
            {
                response.EnsureSuccessStatusCode();
                return await response.Content.ReadAsByteArrayAsync();
            }
        }

        /// <summary>
        /// The Result&lt;bool&gt; reply is parsed but not returned to the caller.
        /// </summary>
        public Task SaveAnswer(AnswerGame answer) => Send<Result<bool>>(HttpMethod.Post, "answers/game", answer);

        public Task SaveAdAnswer(AnswerAd answer) => Send<Result<bool>>(HttpMethod.Post, "answers/ad", answer);

        public Task<ResultsResponse> GetResults() => Send<ResultsResponse>(HttpMethod.Get, "results");

        public Task<List<NotificationItem>> GetNotifications() => Send<List<NotificationItem>>(HttpMethod.Get, "notifications");

        /// <summary>
        /// Json.NET turns an empty reply body into null for reference types.
        /// </summary>
        async Task<T> Send<T>(HttpMethod method, string path, object body = null) =>
            JsonConvert.DeserializeObject<T>(await SendText(method, path, body));

        async Task<string> SendText(HttpMethod method, string path, object body = null)
        {
            using (var response = await Request(method, path, body))
            {
                // Throws HttpRequestException on any non-2xx status; the using block disposes the
                // response either way.
                response.EnsureSuccessStatusCode();
                return await response.Content.ReadAsStringAsync();
            }
        }

        async Task<HttpResponseMessage> Request(HttpMethod method, string path, object body = null)
        {
            // Plain concatenation, so RootApiUrl needs a trailing slash: paths such as "results"
            // are appended with no separator.
            var request = new HttpRequestMessage(method, Settings.RootApiUrl + path);
            // Read from SecureStorage on every request, so a token saved by AccessTokenSet applies
            // from the next call.
            var token = await Settings.AccessTokenGet();
            if (!string.IsNullOrEmpty(token))
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
            if (body != null)
                request.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
            return await client.SendAsync(request);
        }
    }
}
