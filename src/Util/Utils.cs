/*
 * Reports synchronously whether the device has full internet access, wrapped in an already
 * completed task.
 */
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace Expand.Util
{
    public static class Utils
    {
        public static Task<bool> InternetChecker() => Task.FromResult(Connectivity.NetworkAccess == NetworkAccess.Internet);
    }
}
