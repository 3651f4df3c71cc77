// Stand-in for Xamarin.Essentials Preferences and SecureStorage: JSON files in the app data folder.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Xamarin.Essentials
{
    static class Store
    {
        static readonly object gate = new object();

        public static string Get(string file, string key)
        {
            lock (gate)
            {
                return Load(file).TryGetValue(key, out var v) ? v : null;
            }
        }

        public static void Change(string file, Func<Dictionary<string, string>, bool> change)
        {
            lock (gate)
            {
                var d = Load(file);
                if (change(d))
                    File.WriteAllText(Path.Combine(FileSystem.AppDataDirectory, file), JsonConvert.SerializeObject(d, Formatting.Indented));
            }
        }

        static Dictionary<string, string> Load(string file)
        {
            var path = Path.Combine(FileSystem.AppDataDirectory, file);
            return (File.Exists(path) ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(path)) : null)
                ?? new Dictionary<string, string>();
        }
    }

    public static class Preferences
    {
        const string Doc = "preferences.json";
        static readonly CultureInfo C = CultureInfo.InvariantCulture;

        static T Read<T>(string key, T defaultValue, Func<string, T> parse)
        {
            var v = Store.Get(Doc, key);
            return v == null ? defaultValue : parse(v);
        }

        public static string Get(string key, string defaultValue) => Read(key, defaultValue, s => s);
        public static int Get(string key, int defaultValue) => Read(key, defaultValue, s => int.Parse(s, C));
        public static DateTime Get(string key, DateTime defaultValue) => Read(key, defaultValue, s => DateTime.FromBinary(long.Parse(s, C)));

        public static void Set(string key, string value) => Store.Change(Doc, d => value == null ? d.Remove(key) : (d[key] = value) != null);
        public static void Set(string key, int value) => Set(key, value.ToString(C));
        public static void Set(string key, DateTime value) => Set(key, value.ToBinary().ToString(C));

        public static void Remove(string key) => Store.Change(Doc, d => d.Remove(key));
    }

    /// <summary>
    /// Xamarin.Essentials encrypts secure storage with the platform keystore or keychain, but this
    /// stub keeps the values as plain text in the shared JSON store.
    /// </summary>
    public static class SecureStorage
    {
        const string Doc = "securestorage.json";

        public static Task<string> GetAsync(string key) => Task.FromResult(Store.Get(Doc, key));

        public static Task SetAsync(string key, string value)
        {
            if (value == null)
                throw new ArgumentNullException(nameof(value));
            Store.Change(Doc, d => (d[key] = value) != null);
            return Task.CompletedTask;
        }
    }
}
