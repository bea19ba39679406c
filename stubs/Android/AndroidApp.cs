// Stand-in for Android.App (Mono.Android): the application context, activities and the system's calls into their life cycle.
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using DeviceStandIn;

namespace Android.App
{
    /// <summary>
    /// The app's process-wide context.
    /// </summary>
    public class Application : Context
    {
        private static readonly Application Instance = new Application();

        internal Application()
        {
        }

        /// <summary>The application context, alive as long as the app.</summary>
        public static Context Context => Instance;
    }

    /// <summary>
    /// A screen of the app. The system creates it and calls its life cycle through
    /// <see cref="Instrumentation"/>.
    /// </summary>
    public class Activity : Context
    {
        public Activity()
        {
            // The activity's own assembly is the app installed on the phone.
            PackageManager.InstalledApp = GetType().Assembly;
            Window = new Window();
        }

        public Window Window { get; }

        /// <summary>
        /// The view with focus, or null. Focus in the stand-in is held by Forms elements, not by
        /// native views, so no view has it.
        /// </summary>
        public View CurrentFocus => null;

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnPause()
        {
        }

        internal void PerformCreate(Bundle savedInstanceState) => OnCreate(savedInstanceState);

        internal void PerformStart() => OnStart();

        internal void PerformResume() => OnResume();

        internal void PerformPause() => OnPause();
    }

    /// <summary>
    /// How the system drives an activity: the launcher (the device screen) calls these on the UI
    /// thread when it starts the app, sends it to the background and brings it back.
    /// </summary>
    public class Instrumentation
    {
        public void CallActivityOnCreate(Activity activity, Bundle icicle)
        {
            activity.PerformCreate(icicle);
        }

        public void CallActivityOnStart(Activity activity)
        {
            activity.PerformStart();
        }

        public void CallActivityOnResume(Activity activity)
        {
            activity.PerformResume();
            Phone.Awake = true;
        }

        public void CallActivityOnPause(Activity activity)
        {
            Phone.Awake = false;
            activity.PerformPause();
        }
    }
}
