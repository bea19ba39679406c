// Stand-in for Acr.UserDialogs (loading indicator and toasts), shown on the phone stand-in's screen.
using System;
using System.Collections.Generic;
using System.Linq;
using DeviceStandIn;

namespace Acr.UserDialogs
{
    /// <summary>
    /// Entry point of the dialogs.
    /// </summary>
    public static class UserDialogs
    {
        /// <summary>The dialogs of the phone.</summary>
        public static IUserDialogs Instance { get; } = new PhoneUserDialogs();

        /// <summary>Nothing to keep: the dialogs are shown on the phone stand-in's screen, not over an activity.</summary>
        public static void Init(Android.App.Activity activity)
        {
        }
    }

    /// <summary>
    /// Loading indicator and toasts.
    /// </summary>
    public interface IUserDialogs
    {
        /// <summary>Shows the loading indicator with the title until the result is disposed.</summary>
        IProgressDialog Loading(string title = null, Action onCancel = null, string cancelText = null, bool show = true, MaskType? maskType = null);

        /// <summary>Shows a short message.</summary>
        IDisposable Toast(string title, TimeSpan? dismissTimer = null);

        /// <summary>Shows a short message as configured.</summary>
        IDisposable Toast(ToastConfig cfg);
    }

    /// <summary>
    /// A loading indicator on show; disposing it hides it.
    /// </summary>
    public interface IProgressDialog : IDisposable
    {
    }

    /// <summary>
    /// How the screen behind the loading indicator is covered.
    /// </summary>
    public enum MaskType
    {
        Black,
        Clear
    }

    /// <summary>
    /// Where a toast is shown.
    /// </summary>
    public enum ToastPosition
    {
        Bottom
    }

    /// <summary>
    /// Text and look of a toast.
    /// </summary>
    public class ToastConfig
    {
        public ToastConfig(string message)
        {
            Message = message;
        }

        public string Message { get; set; }
        public System.Drawing.Color MessageTextColor { get; set; }
        public System.Drawing.Color BackgroundColor { get; set; }
        public ToastPosition Position { get; set; }
    }

    /// <summary>
    /// The dialogs drawn by the phone's screen: the newest open loading indicator is the one
    /// on show, and the one below it comes back when it closes.
    /// </summary>
    internal class PhoneUserDialogs : IUserDialogs
    {
        private readonly List<LoadingDialog> _open = new List<LoadingDialog>();

        public IProgressDialog Loading(string title = null, Action onCancel = null, string cancelText = null, bool show = true, MaskType? maskType = null)
        {
            var dialog = new LoadingDialog(this, title ?? string.Empty);
            if (show)
            {
                lock (_open)
                {
                    _open.Add(dialog);
                    Phone.Screen.Loading = dialog.Title;
                }
            }
            return dialog;
        }

        public IDisposable Toast(string title, TimeSpan? dismissTimer = null)
        {
            Phone.Screen.Toast(title);
            return new Shown();
        }

        public IDisposable Toast(ToastConfig cfg)
        {
            Phone.Screen.Toast(cfg.Message);
            return new Shown();
        }

        internal void Close(LoadingDialog dialog)
        {
            lock (_open)
            {
                if (!_open.Remove(dialog))
                    return;
                Phone.Screen.Loading = _open.LastOrDefault()?.Title;
            }
        }

        internal class LoadingDialog : IProgressDialog
        {
            private readonly PhoneUserDialogs _owner;

            public LoadingDialog(PhoneUserDialogs owner, string title)
            {
                _owner = owner;
                Title = title;
            }

            public string Title { get; }

            public void Dispose() => _owner.Close(this);
        }

        /// <summary>A toast already handed to the screen, which takes it off by itself.</summary>
        private class Shown : IDisposable
        {
            public void Dispose()
            {
            }
        }
    }
}
