// Stand-in for Android.App (Mono.Android): the application context, activities and the system's calls into their life cycle.
using System;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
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

        /// <summary>The constructor the system calls for a head's own application class.</summary>
        protected Application(IntPtr javaReference, JniHandleOwnership transfer)
        {
        }

        /// <summary>The application context, alive as long as the app.</summary>
        public static Context Context => Instance;

        /// <summary>Called once as the app's process starts, before any activity.</summary>
        public virtual void OnCreate()
        {
        }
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

        /// <summary>The intent that started the activity: the launcher's, or a tapped notification's with its data.</summary>
        public Intent Intent { get; set; }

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

        /// <summary>
        /// Android calls it with the answers to a permission request; the stand-in phone keeps each
        /// answer itself (Phone.Permissions) as the user gives it, so it never calls it.
        /// </summary>
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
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
        public void CallApplicationOnCreate(Application app)
        {
            app.OnCreate();
        }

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

namespace Android.Runtime
{
    /// <summary>
    /// Who owns the Java object behind a handle; the stand-in has no Java side.
    /// </summary>
    public enum JniHandleOwnership
    {
        DoNotTransfer = 0
    }
}
