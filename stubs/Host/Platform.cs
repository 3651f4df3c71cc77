// Stand-in for the phone platform under Xamarin.Forms (what Forms.Init sets up): main thread, timers, ticker, device info, system styles.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Host
{
    public sealed class MainLoop : SynchronizationContext
    {
        readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();
        readonly Thread _thread;

        public MainLoop()
        {
            _thread = new Thread(Loop) { IsBackground = true, Name = "main" };
            _thread.Start();
        }

        public bool IsCurrent => Thread.CurrentThread == _thread;

        void Loop()
        {
            SetSynchronizationContext(this);
            foreach (var action in _queue.GetConsumingEnumerable())
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    AppHost.Report(e);
                }
            }
        }

        public void Post(Action action) => _queue.Add(action);
        public override void Post(SendOrPostCallback d, object state) => _queue.Add(() => d(state));
        public override void Send(SendOrPostCallback d, object state) => Invoke(() => { d(state); return 0; }).Wait();
        public override SynchronizationContext CreateCopy() => this;

        public Task<T> Invoke<T>(Func<T> func)
        {
            var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            Action run = () =>
            {
                try
                {
                    done.SetResult(func());
                }
                catch (Exception e)
                {
                    done.SetException(e);
                }
            };
            if (IsCurrent)
                run();
            else
                _queue.Add(run);
            return done.Task;
        }
    }

    class HostTicker : Ticker
    {
        Timer _timer;
        /// <summary>
        /// Ticks come from a 16 ms thread timer posted to the main loop, not from the display's
        /// frames as on the phone.
        /// </summary>
        protected override void EnableTimer() => _timer ??= new Timer(_ => AppHost.Main.Post(() => SendSignals()), null, 16, 16);

        protected override void DisableTimer()
        {
            _timer?.Dispose();
            _timer = null;
        }
    }

    class PhoneInfo : DeviceInfo
    {
        public PhoneInfo() => CurrentOrientation = DeviceOrientation.Portrait;
        public override Size PixelScreenSize => new Size(1080, 2220);
        public override Size ScaledScreenSize => new Size(360, 740);
        public override double ScalingFactor => 3;
    }

    class PlatformServices : IPlatformServices
    {
        static readonly HttpClient Http = new HttpClient();
        public bool IsInvokeRequired => !AppHost.Main.IsCurrent;
        /// <summary>
        /// Always Light, whatever the machine's setting; a phone reports its system theme.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;
        public string RuntimePlatform => Device.Android;
        public void BeginInvokeOnMainThread(Action action) => AppHost.Main.Post(action);
        public Ticker CreateTicker() => new HostTicker();
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
        public string GetHash(string input) => GetMD5Hash(input);
        public string GetMD5Hash(string input) => Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(input)));
        public Color GetNamedColor(string name) => Color.Default;
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken token) => Http.GetStreamAsync(uri, token);
        public IIsolatedStorageFile GetUserStoreForApplication() => new Store();
        /// <summary>
        /// Only logs the address; on Android, Device.OpenUri hands it to the system to open.
        /// </summary>
        public void OpenUriAction(Uri uri) => AppHost.Log("[open] " + uri);
        public void QuitApplication() => AppHost.Log("[quit]");
        /// <summary>
        /// Every view measures as its offered size capped at 100 by 40, whatever its content, where
        /// the platform measures the native control.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double width, double height) => new SizeRequest(new Size(Math.Min(width, 100), Math.Min(height, 40)));

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
        {
            NamedSize.Micro => 10,
            NamedSize.Small or NamedSize.Caption => 12,
            NamedSize.Medium or NamedSize.Body or NamedSize.Subtitle => 16,
            NamedSize.Large => 22,
            NamedSize.Title => 24,
            NamedSize.Header => 96,
            _ => 14,
        };

        public void StartTimer(TimeSpan interval, Func<bool> callback) => Task.Run(async () =>
        {
            try
            {
                do
                    await Task.Delay(interval);
                while (await AppHost.Main.Invoke(callback));
            }
            catch (Exception e)
            {
                AppHost.Report(e);
            }
        });
    }

    class Store : IIsolatedStorageFile
    {
        static string P(string path) => Path.Combine(AppHost.DataDir, "isolated", path);
        public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(P(path)));
        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(P(path)));
        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(P(path)));
        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(P(path))));
        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);
        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) => Task.FromResult<Stream>(new FileStream(P(path), mode, access, share));
    }

    class SystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            var styles = new ResourceDictionary();
            foreach (var (key, size) in new[] { (Device.Styles.TitleStyleKey, NamedSize.Title), (Device.Styles.SubtitleStyleKey, NamedSize.Subtitle),
                (Device.Styles.BodyStyleKey, NamedSize.Body), (Device.Styles.ListItemTextStyleKey, NamedSize.Medium),
                (Device.Styles.ListItemDetailTextStyleKey, NamedSize.Small), (Device.Styles.CaptionStyleKey, NamedSize.Caption) })
            {
                var style = new Style(typeof(Label));
                style.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = Device.GetNamedSize(size, typeof(Label)) });
                styles[key] = style;
            }
            return styles;
        }
    }

    class Autofill : Expand.Services.ICrossAutofillManager
    {
        public void Commit() => AppHost.Log("[autofill] the entered credentials were handed to the autofill service (there is none on this machine)");
    }
}
