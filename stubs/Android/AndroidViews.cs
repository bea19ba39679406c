// Stand-in for Android.Views, Android.Views.InputMethods and Android.Util (Mono.Android): the activity's window, the soft keyboard, AndroidRuntimeException.
using Android.OS;

namespace Android.Views
{
    /// <summary>
    /// A native view. The stand-in window holds only its decor view: the Forms elements are shown
    /// by the device screen, with no native view standing for them.
    /// </summary>
    public class View : Java.Lang.Object
    {
        internal View(IBinder windowToken)
        {
            WindowToken = windowToken;
        }

        /// <summary>Token of the window the view is attached to.</summary>
        public IBinder WindowToken { get; }

        /// <summary>Gives up focus; no native view of the stand-in window ever takes it.</summary>
        public void ClearFocus()
        {
        }
    }

    /// <summary>
    /// The window of an activity.
    /// </summary>
    public class Window : Java.Lang.Object
    {
        internal Window()
        {
            DecorView = new View(new WindowToken());
        }

        /// <summary>The top view of the window.</summary>
        public View DecorView { get; }

        private class WindowToken : Java.Lang.Object, IBinder
        {
        }
    }
}

namespace Android.Views.InputMethods
{
    public enum HideSoftInputFlags
    {
        None = 0
    }

    /// <summary>
    /// The soft keyboard service. The device screen types text with its own commands and shows no
    /// keyboard, so there is none to hide.
    /// </summary>
    public class InputMethodManager : Java.Lang.Object
    {
        internal InputMethodManager()
        {
        }

        /// <summary>Hides the keyboard of the window; false, as no keyboard is shown.</summary>
        public bool HideSoftInputFromWindow(IBinder windowToken, HideSoftInputFlags flags)
        {
            return false;
        }
    }
}

namespace Android.Util
{
    public class AndroidRuntimeException : Java.Lang.RuntimeException
    {
        public AndroidRuntimeException(string message) : base(message)
        {
        }
    }
}
