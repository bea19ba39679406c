// Stand-in for the phone the app runs on (no Android device exists here): its storage folder,
// its position, its network, the photo its camera or gallery gives, its permission answers,
// and the UI thread. The plugin stand-ins read this state; the device screen sets it.
using System;
using System.IO;

namespace DeviceStandIn
{
    public static class Phone
    {
        private static string _dataFolder;
        private static bool _networkOn = true;

        /// <summary>
        /// Folder of the app's stored data (preferences, secure storage, calendar). Taken from
        /// ZALREREN_DEVICE_DIR, else a folder in the user's home, so it survives a restart.
        /// </summary>
        public static string DataFolder
        {
            get
            {
                if (_dataFolder == null)
                {
                    _dataFolder = Environment.GetEnvironmentVariable("ZALREREN_DEVICE_DIR");
                    if (string.IsNullOrEmpty(_dataFolder))
                        _dataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".zalreren-device");
                }
                Directory.CreateDirectory(_dataFolder);
                return _dataFolder;
            }
            set { _dataFolder = value; }
        }

        /// <summary>The position the GPS gives, or null while it is off.</summary>
        public static Position Gps { get; set; } = new Position(40.4168, -3.7038);

        /// <summary>Whether the phone has a network connection.</summary>
        public static bool NetworkOn
        {
            get { return _networkOn; }
            set
            {
                if (_networkOn == value) return;
                _networkOn = value;
                NetworkChanged?.Invoke(value);
            }
        }

        public static event Action<bool> NetworkChanged;

        /// <summary>The picture file the camera or gallery hands over next, or null to cancel.</summary>
        public static string PhotoFile { get; set; }

        /// <summary>
        /// Permissions the user has answered, by name; unanswered ones are asked on screen. Kept in
        /// the data folder, as a phone keeps them from one launch to the next.
        /// </summary>
        public static PermissionAnswers Permissions { get; } = new PermissionAnswers();

        /// <summary>Whether the app is in the foreground.</summary>
        public static bool Awake { get; set; } = true;

        public static UiThread MainThread { get; } = new UiThread();

        public static Screen Screen { get; } = new Screen();

        public static KeyValueStore Store(string name) => new KeyValueStore(Path.Combine(DataFolder, name + ".json"));
    }

    /// <summary>The permission answers, in a file of the phone's data folder.</summary>
    public class PermissionAnswers
    {
        private static KeyValueStore Answers => Phone.Store("permissions");

        public bool this[string name]
        {
            set { Answers.Set(name, value.ToString()); }
        }

        public bool TryGetValue(string name, out bool granted)
        {
            var answer = Answers.Get(name);
            granted = answer == bool.TrueString;
            return answer != null;
        }

        public bool ContainsKey(string name) => Answers.Contains(name);

        public void Clear() => Answers.Clear();
    }

    public class Position
    {
        public Position(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }
        public double Longitude { get; }
    }
}
