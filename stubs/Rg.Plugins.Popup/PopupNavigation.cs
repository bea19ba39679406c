// Stand-in for Rg.Plugins.Popup.Services.PopupNavigation and Rg.Plugins.Popup.Contracts.IPopupNavigation: the stack of open popups.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DeviceStandIn;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Services
{
    /// <summary>
    /// Entry point of the popups.
    /// </summary>
    public static class PopupNavigation
    {
        /// <summary>The popups of the app.</summary>
        public static IPopupNavigation Instance { get; } = new PopupNavigationImpl();
    }

    /// <summary>
    /// Keeps the open popups in <see cref="PopupStack"/>, newest last; the device screen shows
    /// them over the current page. Changes run on the phone's UI thread.
    /// </summary>
    internal class PopupNavigationImpl : IPopupNavigation
    {
        private readonly List<PopupPage> _stack = new List<PopupPage>();

        public IReadOnlyList<PopupPage> PopupStack
        {
            get { lock (_stack) return _stack.ToList(); }
        }

        public Task PushAsync(PopupPage page, bool animate = true)
        {
            if (page == null)
                throw new ArgumentNullException(nameof(page));
            return OnUiThread(() =>
            {
                lock (_stack)
                {
                    if (_stack.Contains(page))
                        throw new InvalidOperationException("The page is already in the popup stack.");
                    _stack.Add(page);
                }
                // Parented to the application so its resources reach the popup.
                if (page.Parent == null)
                    page.Parent = Application.Current;
                page.SendAppearing();
                return true;
            });
        }

        public Task PopAsync(bool animate = true)
        {
            return OnUiThread(() =>
            {
                PopupPage page;
                lock (_stack)
                {
                    page = _stack.LastOrDefault();
                    if (page == null)
                        throw new InvalidOperationException("No popup in the popup stack.");
                }
                return Remove(page);
            });
        }

        /// <summary>Closes the popup wherever it is in the stack; false when it is not open.</summary>
        internal Task<bool> RemoveAsync(PopupPage page) => OnUiThread(() => Remove(page));

        private bool Remove(PopupPage page)
        {
            lock (_stack)
            {
                if (!_stack.Remove(page))
                    return false;
            }
            page.SendDisappearing();
            if (page.Parent == Application.Current)
                page.Parent = null;
            return true;
        }

        private static Task<bool> OnUiThread(Func<bool> change)
        {
            if (Phone.MainThread.IsCurrent)
            {
                try { return Task.FromResult(change()); }
                catch (Exception ex) { return Task.FromException<bool>(ex); }
            }
            var done = new TaskCompletionSource<bool>();
            Phone.MainThread.Invoke(() =>
            {
                try { done.SetResult(change()); }
                catch (Exception ex) { done.SetException(ex); }
            });
            return done.Task;
        }
    }
}

namespace Rg.Plugins.Popup.Contracts
{
    /// <summary>
    /// Opens and closes popups.
    /// </summary>
    public interface IPopupNavigation
    {
        /// <summary>The open popups, newest last.</summary>
        IReadOnlyList<PopupPage> PopupStack { get; }

        /// <summary>Shows the popup on top of the others.</summary>
        Task PushAsync(PopupPage page, bool animate = true);

        /// <summary>Closes the newest popup.</summary>
        Task PopAsync(bool animate = true);
    }
}
