/*
 * Keeps the app's persisted state as static properties over Xamarin.Essentials Preferences, with
 * only the access token held in SecureStorage and so read and written asynchronously. String
 * properties go through GetString and SetString, so assigning null deletes the key and a missing
 * key reads back as an empty string unless the property passes its own default. Config rebuilds a
 * Config object from the cached ExpandConfig JSON on every read.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Xamarin.Essentials;

namespace Expand.Helpers
{
    public static class Settings
    {
        public static string ConfigUrl
        {
            // Falls back to a fixed URL until another is stored; setting null removes the stored
            // value and brings the default back.
            get => GetString(nameof(ConfigUrl), "https://cdn.example/api/config.json");
            set => SetString(nameof(ConfigUrl), value);
        }

        public static string UserId { get => GetString(nameof(UserId)); set => SetString(nameof(UserId), value); }

        public static Task<string> AccessTokenGet() => SecureStorage.GetAsync("AccessToken");

        public static Task AccessTokenSet(string value) => SecureStorage.SetAsync("AccessToken", value);

        public static DateTime AccessTokenExpiration
        {
            // Reads as DateTime.MinValue until an expiration has been stored.
            get => Preferences.Get(nameof(AccessTokenExpiration), DateTime.MinValue);
            set => Preferences.Set(nameof(AccessTokenExpiration), value);
        }

        public static string RefreshToken { get => GetString(nameof(RefreshToken)); set => SetString(nameof(RefreshToken), value); }

        /// <summary>
        /// Passes null as the default, unlike the other strings, so an absent config reads as null
        /// rather than "".
        /// </summary>
        public static string ExpandConfig { get => GetString(nameof(ExpandConfig), null); set => SetString(nameof(ExpandConfig), value); }

        public static DateTime ExpandConfigUpdated
        {
            get => Preferences.Get(nameof(ExpandConfigUpdated), DateTime.MinValue);
            set => Preferences.Set(nameof(ExpandConfigUpdated), value);
        }

        /// <summary>
        /// Parses on every access and returns a new object each time; null or empty cached text
        /// gives null instead of a parse call.
        /// </summary>
        public static Config Config => string.IsNullOrEmpty(ExpandConfig) ? null : JsonConvert.DeserializeObject<Config>(ExpandConfig);

        public static string SecurityApiUrl { get => GetString(nameof(SecurityApiUrl)); set => SetString(nameof(SecurityApiUrl), value); }

        public static string RootApiUrl { get => GetString(nameof(RootApiUrl)); set => SetString(nameof(RootApiUrl), value); }

        public static string EventHash { get => GetString(nameof(EventHash)); set => SetString(nameof(EventHash), value); }

        public static string Question { get => GetString(nameof(Question)); set => SetString(nameof(Question), value); }

        public static string QuestionsConfig { get => GetString(nameof(QuestionsConfig)); set => SetString(nameof(QuestionsConfig), value); }

        public static string CurrentEventId { get => GetString(nameof(CurrentEventId)); set => SetString(nameof(CurrentEventId), value); }

        public static int CurrentEventAdDuration
        {
            // Zero until a registration stores an event's ad duration.
            get => Preferences.Get(nameof(CurrentEventAdDuration), 0);
            set => Preferences.Set(nameof(CurrentEventAdDuration), value);
        }

        public static string Profile { get => GetString(nameof(Profile)); set => SetString(nameof(Profile), value); }

        static string GetString(string key, string defaultValue = "") => Preferences.Get(key, defaultValue);

        static void SetString(string key, string value)
        {
            // Removing the key on null makes a later read return the getter's default instead of
            // an older value.
            if (value == null)
                Preferences.Remove(key);
            else
                Preferences.Set(key, value);
        }
    }
}
