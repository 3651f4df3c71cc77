/*
 * Plain shapes for the app configuration JSON, which Settings.Config deserializes from the cached
 * ExpandConfig text into version and maintenance settings, service endpoints and lists of
 * key-value lookups.
 */
using System.Collections.Generic;

namespace Expand.Helpers
{
    public class Config
    {
        public ConfigSettings Settings { get; set; }
        public ConfigEndpoints Endpoints { get; set; }
        /// <summary>
        /// Json.NET leaves any list here null when its property is absent from the JSON.
        /// </summary>
        public Lookups Lookups { get; set; }
    }

    public class ConfigSettings
    {
        public string Version { get; set; }
        public int Maintenance { get; set; }
    }

    public class ConfigEndpoints
    {
        public string Login { get; set; }
        public string Api { get; set; }
    }

    public class Lookups
    {
        public List<Lookup> Age { get; set; }
        public List<Lookup> Cache { get; set; }
        public List<Lookup> Gender { get; set; }
        public List<Lookup> Income { get; set; }
        public List<Lookup> Language { get; set; }
        public List<Lookup> Province { get; set; }
        public List<Lookup> Mobile { get; set; }
    }

    public class Lookup
    {
        public int Key { get; set; }
        public string Value { get; set; }
    }
}
