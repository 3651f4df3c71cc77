/*
 * Sets the UI culture for the current thread, then raises CultureChanged for any ObservableObject
 * instances that subscribed.
 */
using System;
using System.Globalization;

namespace Expand.Managers
{
    public static class CultureManager
    {
        public static event EventHandler<CultureInfo> CultureChanged;

        public static void SetCulture(CultureInfo culture)
        {
            CultureInfo.CurrentUICulture = culture;
            CultureChanged?.Invoke(null, culture);
        }
    }
}
