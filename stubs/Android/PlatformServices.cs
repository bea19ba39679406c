// Stand-in for the platform services of the Forms Android platform (Xamarin.Forms.Internals.IPlatformServices and
// what Forms.Init registers with it), working on the phone stand-in.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using DeviceStandIn;
using Newtonsoft.Json;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>
    /// What Forms asks of the phone: its UI thread, timers, frame ticks, storage, network, sizes.
    /// </summary>
    internal class PhonePlatformServices : IPlatformServices
    {
        private static readonly HttpClient Http = new HttpClient();

        public bool IsInvokeRequired => !Phone.MainThread.IsCurrent;

        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public string RuntimePlatform => Device.Android;

        public void BeginInvokeOnMainThread(Action action) => Phone.MainThread.Invoke(action);

        public Ticker CreateTicker() => new PhoneTicker();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input)
        {
            using (var md5 = MD5.Create())
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
        }

        /// <summary>Text sizes in scaled pixels, as the phone's theme sets them.</summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Body: return 16;
                case NamedSize.Caption: return 12;
                case NamedSize.Header: return 96;
                case NamedSize.Title: return 24;
                case NamedSize.Subtitle: return 16;
                default: return 14;
            }
        }

        /// <summary>The phone names no system colors.</summary>
        public Color GetNamedColor(string name) => Color.Default;

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            var response = await Http.GetAsync(uri, cancellationToken).ConfigureAwait(false);
            if (!response.IsSuccessStatusCode)
                return null;
            return await response.Content.ReadAsStreamAsync().ConfigureAwait(false);
        }

        public IIsolatedStorageFile GetUserStoreForApplication() => new PhoneAppStorage();

        /// <summary>The phone opens the browser, dialer or mail app for the URI; the screen shows which.</summary>
        public void OpenUriAction(Uri uri) => Phone.Screen.Toast(uri.ToString());

        /// <summary>An Android app leaves closing to the system; nothing in the app asks to quit.</summary>
        public void QuitApplication()
        {
        }

        /// <summary>
        /// An estimate of a view's own size: text views by their text and font size, others a
        /// finger's width, both within the constraints.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            var text = (view as Label)?.Text ?? (view as Button)?.Text ?? (view as Entry)?.Placeholder;
            var fontSize = (view as IFontElement)?.FontSize ?? 14;
            var width = text == null ? 48 : text.Length * fontSize * 0.55;
            var lines = double.IsInfinity(widthConstraint) || width <= widthConstraint ? 1 : Math.Ceiling(width / widthConstraint);
            var size = new Size(Math.Min(width, widthConstraint), Math.Min(text == null ? 48 : lines * fontSize * 1.3, heightConstraint));
            return new SizeRequest(size);
        }

        /// <summary>Runs the callback on the UI thread each interval while it returns true.</summary>
        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => Phone.MainThread.Invoke(() =>
            {
                if (callback())
                    timer.Change(interval, Timeout.InfiniteTimeSpan);
                else
                    timer.Dispose();
            }), null, interval, Timeout.InfiniteTimeSpan);
        }
    }

    /// <summary>
    /// The frame clock of animations: about 60 ticks a second on the UI thread while enabled.
    /// </summary>
    internal class PhoneTicker : Ticker
    {
        private Timer _timer;
        private int _queued;

        protected override void EnableTimer()
        {
            _timer = new Timer(_ =>
            {
                // One tick queued at a time, so a busy UI thread is not flooded.
                if (Interlocked.Exchange(ref _queued, 1) == 0)
                    Phone.MainThread.Invoke(() => { _queued = 0; SendSignals(); });
            }, null, 0, 16);
        }

        protected override void DisableTimer()
        {
            _timer?.Dispose();
            _timer = null;
        }
    }

    /// <summary>
    /// The phone's screen: 1080 × 1920 pixels at 3 pixels a unit, held upright.
    /// </summary>
    internal class PhoneDeviceInfo : DeviceInfo
    {
        public PhoneDeviceInfo()
        {
            CurrentOrientation = DeviceOrientation.Portrait;
        }

        public override Size PixelScreenSize => new Size(1080, 1920);

        public override Size ScaledScreenSize => new Size(360, 640);

        public override double ScalingFactor => 3;
    }

    /// <summary>
    /// System styles; the phone's theme gives none to Forms.
    /// </summary>
    internal class PhoneSystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            // An application asks for these while it is being built, as Application.Current:
            // from then on its pages are put on the screen.
            var application = Application.Current;
            if (application != null)
                PageScreen.Of(application);
            return new ResourceDictionary();
        }
    }

    /// <summary>
    /// Application.Properties, kept in the "properties" file of the phone so they outlive the app;
    /// text, numbers and true/false come back as they were stored.
    /// </summary>
    internal class PhoneProperties : IDeserializer
    {
        public Task<IDictionary<string, object>> DeserializePropertiesAsync()
        {
            var store = Phone.Store("properties");
            var text = store.Get("Properties");
            IDictionary<string, object> properties = text == null
                ? new Dictionary<string, object>()
                : JsonConvert.DeserializeObject<Dictionary<string, object>>(text);
            return Task.FromResult(properties);
        }

        public Task SerializePropertiesAsync(IDictionary<string, object> properties)
        {
            Phone.Store("properties").Set("Properties", JsonConvert.SerializeObject(properties));
            return Task.CompletedTask;
        }
    }

    /// <summary>
    /// The app's own storage: a folder in the phone's data folder.
    /// </summary>
    internal class PhoneAppStorage : IIsolatedStorageFile
    {
        private static string Root => Directory.CreateDirectory(Path.Combine(Phone.DataFolder, "app-storage")).FullName;

        private static string PathOf(string path) => Path.Combine(Root, path.TrimStart('/', '\\'));

        public Task CreateDirectoryAsync(string path)
        {
            Directory.CreateDirectory(PathOf(path));
            return Task.CompletedTask;
        }

        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(PathOf(path)));

        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(PathOf(path)));

        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(PathOf(path))));

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access)
        {
            return Task.FromResult<Stream>(new FileStream(PathOf(path), mode, access));
        }

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share)
        {
            return Task.FromResult<Stream>(new FileStream(PathOf(path), mode, access, share));
        }
    }
}
