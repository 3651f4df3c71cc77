// Stand-in for Microsoft.AppCenter (+ Analytics, Crashes): prints what is tracked; sends nothing.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        /// <summary>
        /// The app secret is ignored, and Analytics and Crashes record even if Start never ran,
        /// whereas the real AppCenter needs both to send data.
        /// </summary>
        public static void Start(string appSecret, params Type[] services)
        {
            Record("start " + string.Join(" ", services.Select(s => s.Name)));
        }

        internal static void Record(string line)
        {
            Console.Out.WriteLine("[AppCenter] " + line);
        }

        internal static string Props(IDictionary<string, string> properties)
        {
            return properties == null ? "" : string.Join(" ", properties.Select(p => p.Key + "=" + p.Value));
        }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
            AppCenter.Record(("event " + name + " " + AppCenter.Props(properties)).TrimEnd());
        }
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
        public static void TrackError(Exception exception, IDictionary<string, string> properties = null)
        {
            AppCenter.Record("error " + AppCenter.Props(properties) + " : " + exception?.Message);
        }
    }
}
