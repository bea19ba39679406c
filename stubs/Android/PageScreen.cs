// Stand-in for the page renderers of the Forms Android platform: which pages are on the phone's screen
// (IsPlatformEnabled, Appearing/Disappearing) and the alerts and action sheets pages show.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using DeviceStandIn;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>
    /// The pages of an application that have a place on the screen: the main page and the modal
    /// pages with everything inside them. They are platform-enabled while they are there, so their
    /// alerts show and navigation goes on. Once the activity has loaded the application, the page
    /// on top (the last modal page, else the main page, down through each container's current
    /// page) appears and the pages it covers disappear, on the UI thread, as the screen changes.
    /// </summary>
    internal class PageScreen
    {
        private static readonly ConditionalWeakTable<Application, PageScreen> Screens = new ConditionalWeakTable<Application, PageScreen>();
        private static readonly object Listener = new object();

        private readonly Application _application;
        private readonly List<Page> _modals = new List<Page>();
        private readonly HashSet<Page> _enabled = new HashSet<Page>();
        private List<Page> _visible = new List<Page>();
        private Page _main;
        private bool _shown;
        private bool _updateQueued;

        private PageScreen(Application application)
        {
            _application = application;
            application.PropertyChanged += OnApplicationChanged;
            application.ModalPushed += (sender, e) => { lock (_enabled) _modals.Add(e.Modal); Enter(e.Modal); };
            application.ModalPopped += (sender, e) => { lock (_enabled) _modals.Remove(e.Modal); Leave(e.Modal); };
            _main = application.MainPage;
            Enter(_main);
        }

        public static PageScreen Of(Application application) => Screens.GetValue(application, a => new PageScreen(a));

        /// <summary>Answers the alerts and action sheets of pages through the phone's screen.</summary>
        public static void ListenForDialogs()
        {
            MessagingCenter.Unsubscribe<Page, AlertArguments>(Listener, Page.AlertSignalName);
            MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(Listener, Page.ActionSheetSignalName);
            MessagingCenter.Subscribe<Page, AlertArguments>(Listener, Page.AlertSignalName, (page, alert) => ShowAlert(alert));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(Listener, Page.ActionSheetSignalName, (page, sheet) => ShowSheet(sheet));
        }

        /// <summary>The activity shows the application: its pages start appearing.</summary>
        public void Show()
        {
            lock (_enabled)
                _shown = true;
            QueueUpdate();
        }

        /// <summary>True for the accept button, false for cancel or a dismissed alert.</summary>
        private static void ShowAlert(AlertArguments alert)
        {
            Phone.Screen.Ask("alert", alert.Title, alert.Message, alert.Accept, alert.Cancel).ContinueWith(
                answer => alert.SetResult(alert.Accept != null && Same(answer.Result, alert.Accept)),
                TaskContinuationOptions.ExecuteSynchronously);
        }

        /// <summary>The button chosen, or null for a dismissed sheet.</summary>
        private static void ShowSheet(ActionSheetArguments sheet)
        {
            var options = new[] { sheet.Destruction }.Concat(sheet.Buttons ?? Enumerable.Empty<string>()).Concat(new[] { sheet.Cancel })
                .Where(o => o != null).ToArray();
            Phone.Screen.Ask("sheet", sheet.Title, null, options).ContinueWith(
                answer => sheet.SetResult(options.FirstOrDefault(o => Same(answer.Result, o))),
                TaskContinuationOptions.ExecuteSynchronously);
        }

        private static bool Same(string answer, string option)
        {
            return answer != null && string.Equals(answer.Trim(), option.Trim(), StringComparison.OrdinalIgnoreCase);
        }

        private void OnApplicationChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != nameof(Application.MainPage))
                return;
            Leave(_main);
            _main = _application.MainPage;
            Enter(_main);
        }

        private void Enter(Page root)
        {
            if (root == null)
                return;
            root.DescendantAdded += OnAdded;
            root.DescendantRemoved += OnRemoved;
            Enable(root);
            QueueUpdate();
        }

        private void Leave(Page root)
        {
            if (root == null)
                return;
            root.DescendantAdded -= OnAdded;
            root.DescendantRemoved -= OnRemoved;
            Disable(root);
            QueueUpdate();
        }

        private void OnAdded(object sender, ElementEventArgs e)
        {
            Enable(e.Element);
            QueueUpdate();
        }

        private void OnRemoved(object sender, ElementEventArgs e)
        {
            Disable(e.Element);
            QueueUpdate();
        }

        /// <summary>
        /// A page popped off a navigation page disappears (innermost first) while it is still on
        /// the stack, as the renderer hides it before the navigation page lets it go.
        /// </summary>
        private void OnPopRequested(object sender, NavigationRequestedEventArgs e)
        {
            var leaving = _visible.SkipWhile(p => p != e.Page).ToList();
            _visible = _visible.Except(leaving).ToList();
            foreach (var page in Enumerable.Reverse(leaving))
                page.SendDisappearing();
        }

        private void OnPageChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "CurrentPage")
                QueueUpdate();
        }

        private void Enable(Element element)
        {
            foreach (var page in PagesIn(element))
            {
                lock (_enabled)
                {
                    if (!_enabled.Add(page))
                        continue;
                }
                page.IsPlatformEnabled = true;
                page.PropertyChanged += OnPageChanged;
                if (page is INavigationPageController navigation)
                    navigation.PopRequested += OnPopRequested;
            }
        }

        private void Disable(Element element)
        {
            foreach (var page in PagesIn(element))
            {
                lock (_enabled)
                {
                    if (!_enabled.Remove(page))
                        continue;
                }
                page.PropertyChanged -= OnPageChanged;
                if (page is INavigationPageController navigation)
                    navigation.PopRequested -= OnPopRequested;
                page.IsPlatformEnabled = false;
            }
        }

        private static IEnumerable<Page> PagesIn(Element element)
        {
            if (element is Page page)
                yield return page;
            foreach (var child in ((IElementController)element).LogicalChildren.ToList())
                foreach (var inner in PagesIn(child))
                    yield return inner;
        }

        private void QueueUpdate()
        {
            lock (_enabled)
            {
                if (!_shown || _updateQueued)
                    return;
                _updateQueued = true;
            }
            Phone.MainThread.Invoke(UpdateVisible);
        }

        /// <summary>Pages that left the screen disappear (innermost first), then new ones appear.</summary>
        private void UpdateVisible()
        {
            List<Page> visible;
            lock (_enabled)
            {
                _updateQueued = false;
                visible = new List<Page>();
                for (var page = _modals.LastOrDefault() ?? _main; page != null; page = (page as IPageContainer<Page>)?.CurrentPage)
                    visible.Add(page);
            }
            foreach (var page in Enumerable.Reverse(_visible).Where(p => !visible.Contains(p)))
                page.SendDisappearing();
            foreach (var page in visible.Where(p => !_visible.Contains(p)))
                page.SendAppearing();
            _visible = visible;
        }
    }
}
