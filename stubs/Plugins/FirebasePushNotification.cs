// Stand-in for Plugin.FirebasePushNotification 2.x (CrossFirebasePushNotification): push token and messages of the phone stand-in.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using DeviceStandIn;
using Plugin.FirebasePushNotification.Abstractions;

namespace Plugin.FirebasePushNotification
{
    /// <summary>
    /// Entry point of the push notification plugin.
    /// </summary>
    public static class CrossFirebasePushNotification
    {
        private static readonly PhonePushNotification Push = new PhonePushNotification();

        /// <summary>The push notifications of the phone.</summary>
        public static IFirebasePushNotification Current => Push;

        /// <summary>
        /// Hands the app a push that reached the phone, with its key/value data, as the plugin
        /// does: <see cref="IFirebasePushNotification.OnNotificationReceived"/> first; then, when
        /// the user opened it, <see cref="IFirebasePushNotification.OnNotificationOpened"/>, or
        /// <see cref="IFirebasePushNotification.OnNotificationAction"/> when the user tapped the
        /// notification's action <paramref name="identifier"/>. The events run on the UI thread.
        /// </summary>
        public static void Deliver(IDictionary<string, object> data, bool opened, string identifier = null)
        {
            Push.Deliver(data, opened, identifier);
        }
    }

    /// <summary>
    /// The plugin's Android part, which the head starts: the push service with the application,
    /// and the notification that started the activity.
    /// </summary>
    public static class FirebasePushNotificationManager
    {
        /// <summary>Starts the phone's push registration; the head keeps the token it has (no reset).</summary>
        public static void Initialize(Context context, bool resetToken)
        {
            ((PhonePushNotification)CrossFirebasePushNotification.Current).Start();
        }

        /// <summary>Hands over, as opened, the data of the notification whose tap started the activity.</summary>
        public static void ProcessIntent(Activity activity, Intent intent)
        {
            var extras = intent?.Extras;
            if (extras != null)
                CrossFirebasePushNotification.Deliver(extras.KeySet().ToDictionary(key => key, key => (object)extras.GetString(key)), true);
        }
    }

    /// <summary>
    /// The phone's push registration: started with the application, its token is made once, when
    /// the phone first has a network, and kept in the phone's "push" store; the app hears of it
    /// through <see cref="OnTokenRefresh"/> in every run, as the plugin registers at each start.
    /// </summary>
    internal class PhonePushNotification : IFirebasePushNotification
    {
        private const string TokenKey = "token";
        private readonly object _gate = new object();
        private FirebasePushNotificationTokenEventHandler _onTokenRefresh;
        private string _newToken;

        internal void Start()
        {
            lock (_gate)
            {
                if (_newToken != null)
                    return;
                var stored = Phone.Store("push").Get(TokenKey);
                if (!string.IsNullOrEmpty(stored))
                {
                    _newToken = stored;
                    return;
                }
                Phone.NetworkChanged -= OnNetworkChanged;
                Phone.NetworkChanged += OnNetworkChanged;
            }
            if (Phone.NetworkOn)
                Register();
        }

        public event FirebasePushNotificationTokenEventHandler OnTokenRefresh
        {
            add
            {
                string token;
                lock (_gate)
                {
                    _onTokenRefresh += value;
                    token = _newToken;
                }
                if (token != null)
                    RaiseToken(value, token);
            }
            remove
            {
                lock (_gate)
                    _onTokenRefresh -= value;
            }
        }

        public event FirebasePushNotificationDataEventHandler OnNotificationReceived;

        public event FirebasePushNotificationResponseEventHandler OnNotificationOpened;

        public event FirebasePushNotificationResponseEventHandler OnNotificationAction;

        internal void Deliver(IDictionary<string, object> data, bool opened, string identifier)
        {
            Phone.MainThread.Invoke(() =>
            {
                OnNotificationReceived?.Invoke(this, new FirebasePushNotificationDataEventArgs());
                if (!opened)
                    return;
                if (identifier == null)
                    OnNotificationOpened?.Invoke(this, new FirebasePushNotificationResponseEventArgs(data, string.Empty));
                else
                    OnNotificationAction?.Invoke(this, new FirebasePushNotificationResponseEventArgs(data, identifier));
            });
        }

        private void OnNetworkChanged(bool on)
        {
            if (on)
                Register();
        }

        private void Register()
        {
            string token;
            FirebasePushNotificationTokenEventHandler handlers;
            lock (_gate)
            {
                if (_newToken != null)
                    return;
                Phone.NetworkChanged -= OnNetworkChanged;
                token = Guid.NewGuid().ToString("N") + Guid.NewGuid().ToString("N");
                Phone.Store("push").Set(TokenKey, token);
                _newToken = token;
                handlers = _onTokenRefresh;
            }
            if (handlers != null)
                RaiseToken(handlers, token);
        }

        private void RaiseToken(FirebasePushNotificationTokenEventHandler handler, string token)
        {
            Phone.MainThread.Invoke(() => handler(this, new FirebasePushNotificationTokenEventArgs(token)));
        }
    }
}

namespace Plugin.FirebasePushNotification.Abstractions
{
    /// <summary>
    /// Push token and messages.
    /// </summary>
    public interface IFirebasePushNotification
    {
        /// <summary>Raised when the phone gets a new push token.</summary>
        event FirebasePushNotificationTokenEventHandler OnTokenRefresh;

        /// <summary>Raised when a push reaches the phone.</summary>
        event FirebasePushNotificationDataEventHandler OnNotificationReceived;

        /// <summary>Raised when the user opens a push notification.</summary>
        event FirebasePushNotificationResponseEventHandler OnNotificationOpened;

        /// <summary>Raised when the user taps an action of a push notification.</summary>
        event FirebasePushNotificationResponseEventHandler OnNotificationAction;
    }

    public delegate void FirebasePushNotificationTokenEventHandler(object source, FirebasePushNotificationTokenEventArgs e);

    public delegate void FirebasePushNotificationDataEventHandler(object source, FirebasePushNotificationDataEventArgs e);

    public delegate void FirebasePushNotificationResponseEventHandler(object source, FirebasePushNotificationResponseEventArgs e);

    /// <summary>
    /// A new push token.
    /// </summary>
    public class FirebasePushNotificationTokenEventArgs : EventArgs
    {
        internal FirebasePushNotificationTokenEventArgs(string token)
        {
            Token = token;
        }

        public string Token { get; }
    }

    /// <summary>
    /// A push that reached the phone.
    /// </summary>
    public class FirebasePushNotificationDataEventArgs : EventArgs
    {
    }

    /// <summary>
    /// The data of a push the user opened, and the action tapped (empty when none).
    /// </summary>
    public class FirebasePushNotificationResponseEventArgs : EventArgs
    {
        internal FirebasePushNotificationResponseEventArgs(IDictionary<string, object> data, string identifier)
        {
            Data = data;
            Identifier = identifier;
        }

        public string Identifier { get; }

        public IDictionary<string, object> Data { get; }
    }
}
