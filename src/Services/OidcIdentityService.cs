/*
 * Signs a user in by posting an OAuth2 password-grant form to the token endpoint under
 * Settings.SecurityApiUrl and turns the JSON reply into a LoginResult. That result is either an
 * error carrying the server's message, or the tokens, the user id and an expiry computed from
 * expires_in. LoginRequest and LoginResult are the plain input and output shapes.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Expand.Helpers;
using Newtonsoft.Json.Linq;

namespace XamAuth.Services
{
    public class LoginRequest
    {
        public string Email { get; set; }
        public string Password { get; set; }
    }

    public class LoginResult
    {
        public bool IsError { get; set; }
        public string Error { get; set; }
        public string AccessToken { get; set; }
        public DateTimeOffset AccessTokenExpiration { get; set; }
        public string RefreshToken { get; set; }
        public string UserId { get; set; }
    }

    public class OidcIdentityService
    {
        static readonly HttpClient client = new HttpClient();

        // Resource-owner password grant against the sign-in service's token endpoint.
        public async Task<LoginResult> Authenticate(LoginRequest request)
        {
            var form = new FormUrlEncodedContent(new Dictionary<string, string>
            {
                { "grant_type", "password" },
                { "username", request.Email },
                { "password", request.Password },
                { "client_id", "expand" }
            });
            // "connect/token" is appended directly, so SecurityApiUrl needs a trailing slash.
            using (var response = await client.PostAsync(Settings.SecurityApiUrl + "connect/token", form))
            {
                // Parsed before the status check because error replies also carry JSON; a body
                // that is not JSON throws here.
                var json = JObject.Parse(await response.Content.ReadAsStringAsync());
                // The error text prefers error_description and falls back to the bare error code.
                if (!response.IsSuccessStatusCode)
                    return new LoginResult { IsError = true, Error = (string)json["error_description"] ?? (string)json["error"] };

                // The expiry is counted from the local clock on receipt: expires_in 3600 gives the
                // current UTC time plus one hour.
                return new LoginResult
                {
                    AccessToken = (string)json["access_token"],
                    AccessTokenExpiration = DateTimeOffset.UtcNow.AddSeconds((int)json["expires_in"]),
                    RefreshToken = (string)json["refresh_token"],
                    UserId = (string)json["user_id"]
                };
            }
        }
    }
}
