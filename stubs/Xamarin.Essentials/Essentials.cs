// Stand-in for Xamarin.Essentials: the phone's services, answered by this machine.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum NetworkAccess { Unknown, None, Local, ConstrainedInternet, Internet }

    public static class Connectivity
    {
        public static bool Offline { get; set; }

        public static NetworkAccess NetworkAccess => Offline ? NetworkAccess.None : NetworkAccess.Internet;
    }

    public enum PermissionStatus { Unknown, Denied, Disabled, Granted, Restricted }

    public static class Permissions
    {
        public abstract class BasePermission { }
        public class NetworkState : BasePermission { }
        public class StorageRead : BasePermission { }
        public class StorageWrite : BasePermission { }

        /// <summary>
        /// This always gives Granted with no prompt. Xamarin.Essentials asks the operating system
        /// and can return Denied.
        /// </summary>
        public static Task<PermissionStatus> CheckStatusAsync<T>() where T : BasePermission, new() => Task.FromResult(PermissionStatus.Granted);

        public static Task<PermissionStatus> RequestAsync<T>() where T : BasePermission, new() => Task.FromResult(PermissionStatus.Granted);

        public static bool ShouldShowRationale<T>() where T : BasePermission, new() => false;
    }

    public readonly struct DevicePlatform : IEquatable<DevicePlatform>
    {
        readonly string name;

        DevicePlatform(string name)
        {
            this.name = name;
        }

        public static DevicePlatform iOS { get; } = new DevicePlatform("iOS");

        public static DevicePlatform Create(string platform) => new DevicePlatform(platform);
        public bool Equals(DevicePlatform other) => name == other.name;
        public override bool Equals(object obj) => obj is DevicePlatform p && Equals(p);
        public override int GetHashCode() => name?.GetHashCode() ?? 0;
        public override string ToString() => name ?? "";
        public static bool operator ==(DevicePlatform a, DevicePlatform b) => a.Equals(b);
        public static bool operator !=(DevicePlatform a, DevicePlatform b) => !a.Equals(b);
    }

    public static class DeviceInfo
    {
        public static DevicePlatform Platform { get; } = DevicePlatform.Create("Linux");
    }

    public static class DeviceDisplay
    {
        public static bool KeepScreenOn { get; set; }
    }

    public static class FileSystem
    {
        public static string AppDataDirectory
        {
            get
            {
                var dir = Environment.GetEnvironmentVariable("ESSENTIALS_APPDATA_DIR");
                if (string.IsNullOrEmpty(dir))
                    dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "Expand");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        public static Task<Stream> OpenAppPackageFileAsync(string filename)
        {
            var path = Path.Combine(AppContext.BaseDirectory, filename);
            if (!File.Exists(path))
                throw new FileNotFoundException("No app package file " + filename, path);
            return Task.FromResult<Stream>(File.OpenRead(path));
        }
    }

    public enum BrowserLaunchMode { SystemPreferred, External }

    public static class Browser
    {
        /// <summary>
        /// This writes the URI to Console.Out and ignores launchMode, instead of opening a browser
        /// as Xamarin.Essentials does.
        /// </summary>
        public static Task OpenAsync(Uri uri, BrowserLaunchMode launchMode)
        {
            Console.Out.WriteLine("[Browser] " + uri);
            return Task.CompletedTask;
        }
    }

    public class ShareFile
    {
        public ShareFile(string fullPath)
        {
            FullPath = fullPath;
        }

        public string FullPath { get; }
    }

    public class ShareFileRequest
    {
        public string Title { get; set; }
        public ShareFile File { get; set; }
    }

    public static class Share
    {
        public static Task RequestAsync(ShareFileRequest request)
        {
            Console.Out.WriteLine("[Share] " + request.Title + " " + request.File?.FullPath);
            return Task.CompletedTask;
        }
    }

    public static class VersionTracking
    {
        public static string CurrentVersion => (AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == "Expand")
            ?? Assembly.GetEntryAssembly())?.GetName().Version?.ToString(3);
    }
}
