// The device screen stand-in (the host's part: no Android device exists here): starts the app as Android does, shows it and runs commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Runtime;
using CarouselView.FormsPlugin.Abstractions;
using DeviceStandIn;
using Plugin.FirebasePushNotification;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;
using ZalreRen.Droid;
using Application = Xamarin.Forms.Application;

namespace DeviceScreen
{
    /// <summary>
    /// The phone's screen as text. <see cref="Start"/> launches the app's activity as Android
    /// does; <see cref="Render"/> shows the page on top with its numbered elements, the popups,
    /// prompts, loading text and toasts over it; <see cref="Execute"/> runs one command (a tap,
    /// typing, a pick, back, an answer, a change of the phone's state) on the UI thread, waits
    /// until the app is idle and returns the screen after it. Call from any thread but the UI
    /// thread.
    /// </summary>
    public class Screen
    {
        /// <summary>The one line of help an unknown command gets.</summary>
        public const string Help = "commands: tap N|text, type N text, pick N item, tab N, swipe N pos, scroll, refresh N, back, outside, answer text, "
            + "gps lat lon | gps off, net on|off, photo FILE, allow NAME yes|no, push key=value..., sleep, resume, wait S, quit";

        private readonly Func<Activity> _createActivity;
        private readonly Instrumentation _instrumentation = new Instrumentation();
        private readonly List<string> _messages = new List<string>();
        private List<ScreenElement> _elements = new List<ScreenElement>();
        private Exception _shownError;
        private int _popupCount;

        /// <summary>The screen of the app: launches <see cref="MainActivity"/>.</summary>
        public Screen()
            : this(() => new MainActivity())
        {
        }

        /// <summary>The screen of the activity the function creates.</summary>
        public Screen(Func<Activity> createActivity)
        {
            _createActivity = createActivity ?? throw new ArgumentNullException(nameof(createActivity));
        }

        /// <summary>The activity once started.</summary>
        public Activity Activity { get; private set; }

        /// <summary>How long the UI thread must stay without work to count as idle.</summary>
        public TimeSpan Quiet { get; set; } = TimeSpan.FromMilliseconds(300);

        /// <summary>The longest wait for the UI thread, to idle or to answer.</summary>
        public TimeSpan MaxWait { get; set; } = TimeSpan.FromSeconds(20);

        /// <summary>Set by the "quit" command.</summary>
        public bool Quit { get; private set; }

        /// <summary>The numbered elements of the last render.</summary>
        public IReadOnlyList<ScreenElement> Elements => _elements;

        /// <summary>The page on top (the last modal page, else the main page, down through the current pages), or null.</summary>
        public Page CurrentPage => OnUi(() => PageChain().LastOrDefault());

        /// <summary>
        /// Launches the app as Android does: the data folder from ZALREREN_DEVICE_DIR, then on the
        /// UI thread the application created, then the activity created with the launcher's intent
        /// (a tapped notification's when its key=value data is given), started and resumed; waits
        /// until the app is idle.
        /// </summary>
        public void Start(params string[] notification)
        {
            var data = KeyValues(notification) ?? throw new ArgumentException("a notification is given as key=value ...", nameof(notification));
            var folder = Environment.GetEnvironmentVariable("ZALREREN_DEVICE_DIR");
            if (!string.IsNullOrEmpty(folder))
                Phone.DataFolder = folder;
            // A launch is a new process: nothing an earlier app of this one showed stays on screen.
            while (PopupNavigation.Instance.PopupStack.Count > 0)
                PopupNavigation.Instance.PopAsync(false).Wait(MaxWait);
            while (Phone.Screen.Answer(null))
            {
            }
            Phone.Screen.Loading = null;
            OnUi(() =>
            {
                _instrumentation.CallApplicationOnCreate(new MainApplication(IntPtr.Zero, JniHandleOwnership.DoNotTransfer));
                Activity = _createActivity();
                // The launch intent carries only the MAIN action and the given data as string
                // extras. A launcher on Android also adds the LAUNCHER category.
                Activity.Intent = new Intent("android.intent.action.MAIN");
                foreach (var pair in data)
                    Activity.Intent.PutExtra(pair.Key, (string)pair.Value);
                _instrumentation.CallActivityOnCreate(Activity, null);
                _instrumentation.CallActivityOnStart(Activity);
                _instrumentation.CallActivityOnResume(Activity);
            });
            WaitIdle();
        }

        /// <summary>Waits until the UI thread has had no work for <see cref="Quiet"/> (at most <see cref="MaxWait"/>).</summary>
        public void WaitIdle()
        {
            Task.Run(() => Phone.MainThread.WaitIdle(Quiet)).Wait(MaxWait);
        }

        /// <summary>
        /// The screen as text: the page's title and tabs, its numbered elements, then the popups
        /// (numbered on), the open prompts, the loading text, the toasts since the last render and
        /// an error that escaped on the UI thread.
        /// </summary>
        public string Render()
        {
            var text = new StringBuilder();
            var elements = new List<ScreenElement>();
            var popups = -1;
            OnUi(() => popups = ReadScreen(text, elements));
            if (popups >= 0)
            {
                _elements = elements;
                _popupCount = popups;
            }
            foreach (var prompt in Phone.Screen.Prompts)
            {
                text.Append("? ").Append(prompt.Kind);
                if (!string.IsNullOrEmpty(prompt.Title))
                    text.Append(" \"").Append(PageReader.OneLine(prompt.Title)).Append('"');
                if (!string.IsNullOrEmpty(prompt.Message))
                    text.Append(": ").Append(PageReader.OneLine(prompt.Message));
                if (prompt.Options.Length > 0)
                    text.Append(" [").Append(string.Join(" | ", prompt.Options.Select(PageReader.OneLine))).Append(']');
                text.AppendLine();
            }
            if (Phone.Screen.Loading != null)
                text.Append("... loading: ").AppendLine(PageReader.OneLine(Phone.Screen.Loading));
            foreach (var toast in Phone.Screen.TakeToasts())
                text.Append("toast: ").AppendLine(PageReader.OneLine(toast));
            var error = Phone.MainThread.LastError;
            if (error != null && error != _shownError)
            {
                _shownError = error;
                text.Append("! error: ").AppendLine(Describe(error));
            }
            lock (_messages)
            {
                foreach (var message in _messages)
                    text.AppendLine(message);
                _messages.Clear();
            }
            return text.ToString().TrimEnd('\n', '\r');
        }

        /// <summary>Runs one command, waits until the app is idle and returns its messages and the screen after it.</summary>
        public string Execute(string command)
        {
            if (Phone.MainThread.IsCurrent)
                throw new InvalidOperationException("The screen is driven from outside the UI thread.");
            var line = (command ?? string.Empty).Trim();
            var space = line.IndexOf(' ');
            var word = (space < 0 ? line : line.Substring(0, space)).ToLowerInvariant();
            var rest = space < 0 ? string.Empty : line.Substring(space + 1).Trim();
            string message;
            switch (word)
            {
                case "":
                    message = null;
                    break;
                case "quit":
                    Quit = true;
                    return string.Empty;
                case "tap":
                    message = Tap(rest);
                    break;
                case "type":
                    message = Type(rest);
                    break;
                case "pick":
                    message = Pick(rest);
                    break;
                case "tab":
                    message = Tab(rest);
                    break;
                case "swipe":
                    message = Swipe(rest);
                    break;
                case "scroll":
                    message = Scroll();
                    break;
                case "refresh":
                    message = Refresh(rest);
                    break;
                case "back":
                    message = Back();
                    break;
                case "outside":
                    message = Outside();
                    break;
                case "answer":
                    message = Answer(rest);
                    break;
                case "gps":
                    message = Gps(rest);
                    break;
                case "net":
                    message = Net(rest);
                    break;
                case "photo":
                    message = Photo(rest);
                    break;
                case "allow":
                    message = Allow(rest);
                    break;
                case "push":
                    message = Push(rest);
                    break;
                case "sleep":
                    if (Phone.Awake)
                        OnUi(() => _instrumentation.CallActivityOnPause(Activity));
                    message = null;
                    break;
                case "resume":
                    OnUi(() => _instrumentation.CallActivityOnResume(Activity));
                    message = null;
                    break;
                case "wait":
                    message = Wait(rest);
                    break;
                default:
                    return Help;
            }
            if (message != null)
                Report(message);
            WaitIdle();
            return Render();
        }

        private string Tap(string what)
        {
            if (what.Length == 0)
                return "! tap what? tap N or tap text";
            ScreenElement element;
            if (int.TryParse(what, NumberStyles.None, CultureInfo.InvariantCulture, out _))
            {
                var refusal = Find(what, out element);
                if (refusal != null)
                    return refusal;
            }
            else
            {
                element = FindByText(what.Trim('"'));
                if (element == null)
                    return "! nothing to tap shows \"" + what + "\"";
            }
            var covered = Covered(element);
            if (covered != null)
                return covered;
            return OnUi(() => TapOn(element));
        }

        /// <summary>The first element, top layer first, whose text is the text, else contains it, that a tap reaches.</summary>
        private ScreenElement FindByText(string text)
        {
            var candidates = _elements.Where(e => Reaches(e) != null).OrderByDescending(e => e.Layer).ThenBy(e => e.Number).ToList();
            return candidates.FirstOrDefault(e => string.Equals(e.Text, text, StringComparison.OrdinalIgnoreCase))
                ?? candidates.FirstOrDefault(e => e.Text.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0);
        }

        /// <summary>The element a tap on this one acts on: itself when it answers taps, else its owner's.</summary>
        private static ScreenElement Reaches(ScreenElement element)
        {
            for (var e = element; e != null; e = e.Owner)
            {
                switch (e.Kind)
                {
                    case ElementKind.Label:
                    case ElementKind.Image:
                    case ElementKind.List:
                    case ElementKind.Carousel:
                    case ElementKind.Map:
                    case ElementKind.Busy:
                        continue;
                    default:
                        return e;
                }
            }
            return null;
        }

        /// <summary>Taps the element on the UI thread; a message when nothing answers.</summary>
        private string TapOn(ScreenElement shown)
        {
            var element = Reaches(shown);
            if (element == null)
                return "! [" + shown.Number + "] " + shown.Kind.ToString().ToLowerInvariant() + ": nothing there answers a tap";
            if (element.Target is VisualElement visual && !visual.IsEnabled)
                return "! [" + element.Number + "] is disabled";
            switch (element.Kind)
            {
                case ElementKind.Button:
                    ((IButtonController)element.Target).SendClicked();
                    break;
                case ElementKind.ImageButton:
                    ((IButtonController)element.Target).SendClicked();
                    break;
                case ElementKind.Tappable:
                    SendTap((View)element.Target);
                    break;
                case ElementKind.Switch:
                    ((Switch)element.Target).IsToggled = !((Switch)element.Target).IsToggled;
                    break;
                case ElementKind.CheckBox:
                    ((CheckBox)element.Target).IsChecked = !((CheckBox)element.Target).IsChecked;
                    break;
                case ElementKind.Entry:
                case ElementKind.Editor:
                case ElementKind.Picker:
                case ElementKind.DatePicker:
                case ElementKind.TimePicker:
                    ((VisualElement)element.Target).Focus();
                    break;
                case ElementKind.Pin:
                    element.Map.SendPinClicked((Pin)element.Target);
                    break;
                case ElementKind.Item:
                    return TapItem(element);
            }
            return null;
        }

        /// <summary>
        /// A tap on a list item: a tap recogniser on the item's own view takes it; else a
        /// ListView reports the row tapped (and selects it), a CollectionView selects the item.
        /// </summary>
        private static string TapItem(ScreenElement item)
        {
            if (PageReader.HasTap(item.ItemView))
            {
                SendTap(item.ItemView);
                return null;
            }
            switch (item.Container)
            {
                case ListView list:
                    if (item.Cell != null && !item.Cell.IsEnabled)
                        return "! [" + item.Number + "] is disabled";
                    if (item.Group >= 0)
                        list.NotifyRowTapped(item.Group, item.Index, item.Cell);
                    else
                        list.NotifyRowTapped(item.Index, item.Cell);
                    return null;
                case SelectableItemsView items when items.SelectionMode == SelectionMode.Single:
                    items.SelectedItem = item.Item;
                    return null;
                case SelectableItemsView items when items.SelectionMode == SelectionMode.Multiple:
                    if (items.SelectedItems.Contains(item.Item))
                        items.SelectedItems.Remove(item.Item);
                    else
                        items.SelectedItems.Add(item.Item);
                    return null;
                default:
                    return "! [" + item.Number + "] item: nothing there answers a tap";
            }
        }

        /// <summary>A single tap on the view: its single-tap recognisers run (their command, then Tapped).</summary>
        private static void SendTap(View view)
        {
            var taps = view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList();
            var single = taps.Where(t => t.NumberOfTapsRequired <= 1).ToList();
            foreach (var tap in single.Count > 0 ? single : taps)
                tap.SendTapped(view);
        }

        private string Type(string rest)
        {
            var space = rest.IndexOf(' ');
            var number = space < 0 ? rest : rest.Substring(0, space);
            var text = space < 0 ? string.Empty : rest.Substring(space + 1);
            var refusal = Find(number, out var element) ?? Covered(element);
            if (refusal != null)
                return refusal;
            if (!(element.Target is InputView input) || !(input is Entry || input is Editor))
                return "! [" + element.Number + "] is not a text field";
            return OnUi(() =>
            {
                if (!input.IsEnabled)
                    return "! [" + element.Number + "] is disabled";
                if (input.IsReadOnly)
                    return "! [" + element.Number + "] is read only";
                input.Focus();
                if (input.MaxLength >= 0 && text.Length > input.MaxLength)
                    text = text.Substring(0, input.MaxLength);
                // The whole text is set in one assignment, so TextChanged is raised once with the
                // final text. Typing on a phone changes the text one character at a time and
                // raises it for each character.
                input.Text = text;
                // Completed is always sent after typing here. On a phone an Entry raises Completed
                // only when the keyboard's return key is pressed.
                if (input is Entry entry)
                    entry.SendCompleted();
                else
                    ((Editor)input).SendCompleted();
                input.Unfocus();
                return null;
            });
        }

        private string Pick(string rest)
        {
            var space = rest.IndexOf(' ');
            var number = space < 0 ? rest : rest.Substring(0, space);
            var value = space < 0 ? string.Empty : rest.Substring(space + 1).Trim();
            var refusal = Find(number, out var element) ?? Covered(element);
            if (refusal != null)
                return refusal;
            if (element.Target is VisualElement visual && !OnUi(() => visual.IsEnabled))
                return "! [" + element.Number + "] is disabled";
            // The value is set straight on the control. On a phone the picker first takes focus
            // and opens its dialog, so Focused and Unfocused are raised around the choice. Here
            // they are not: the "tap" command goes through that dialog path instead.
            switch (element.Target)
            {
                case Picker picker:
                    return OnUi(() =>
                    {
                        var index = FocusKeeper.FindItem(picker.Items, value);
                        if (index < 0)
                            return "! no item \"" + value + "\" in [" + element.Number + "]";
                        picker.SelectedIndex = index;
                        return null;
                    });
                case DatePicker date:
                    if (!FocusKeeper.TryDate(value, out var day))
                        return "! a date is picked as yyyy-MM-dd";
                    return OnUi<string>(() =>
                    {
                        date.Date = day;
                        return null;
                    });
                case TimePicker time:
                    if (!FocusKeeper.TryTime(value, out var clock))
                        return "! a time is picked as HH:mm";
                    return OnUi<string>(() =>
                    {
                        time.Time = clock;
                        return null;
                    });
                default:
                    return "! [" + element.Number + "] is not a picker";
            }
        }

        private string Tab(string which)
        {
            if (Phone.Screen.Prompts.Count > 0 || _popupCount > 0)
                return Covered(null);
            return OnUi(() =>
            {
                var tabs = PageChain().OfType<TabbedPage>().LastOrDefault();
                if (tabs == null)
                    return "! this page has no tabs";
                var children = tabs.Children.ToList();
                var index = int.TryParse(which, NumberStyles.None, CultureInfo.InvariantCulture, out var n) && n < children.Count
                    ? n
                    : children.FindIndex(p => string.Equals(p.Title?.Trim(), which, StringComparison.OrdinalIgnoreCase));
                if (index < 0)
                    return "! no tab " + which;
                tabs.CurrentPage = children[index];
                return null;
            });
        }

        private string Swipe(string rest)
        {
            var parts = rest.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length != 2 || !int.TryParse(parts[1], NumberStyles.None, CultureInfo.InvariantCulture, out var position))
                return "! swipe N position";
            var refusal = Find(parts[0], out var element) ?? Covered(element);
            if (refusal != null)
                return refusal;
            if (!(element.Target is CarouselViewControl carousel))
                return "! [" + element.Number + "] is not a carousel";
            return OnUi(() =>
            {
                var count = carousel.ItemsSource?.Cast<object>().Count() ?? 0;
                if (position >= count)
                    return "! the carousel has " + count + " slides (from 0)";
                // The carousel jumps straight to the slide. A finger swipe on a phone moves one
                // slide at a time through the ones in between.
                carousel.Position = position;
                return null;
            });
        }

        /// <summary>Scrolls the first scroll view on top one screen down, no further than its end when that is known.</summary>
        private string Scroll()
        {
            if (Phone.Screen.Prompts.Count > 0)
                return Covered(null);
            return OnUi(() =>
            {
                var top = PopupNavigation.Instance.PopupStack.LastOrDefault() ?? PageChain().LastOrDefault();
                var scroll = top == null ? null : FirstVisible<ScrollView>(top);
                if (scroll == null)
                    return "! nothing scrolls here";
                // A view not laid out yet scrolls by the phone's screen height.
                var y = scroll.ScrollY + (scroll.Height > 0 ? scroll.Height : Device.Info.ScaledScreenSize.Height);
                if (scroll.ContentSize.Height > 0 && scroll.Height > 0)
                    y = Math.Min(y, Math.Max(scroll.ContentSize.Height - scroll.Height, 0));
                ((IScrollViewController)scroll).SetScrolledPosition(scroll.ScrollX, y);
                return null;
            });
        }

        private static T FirstVisible<T>(Element root) where T : Element
        {
            foreach (var child in ((IElementController)root).LogicalChildren.ToList())
            {
                if (child is VisualElement visual && !visual.IsVisible || child is Page)
                    continue;
                if (child is T found)
                    return found;
                var inner = FirstVisible<T>(child);
                if (inner != null)
                    return inner;
            }
            return null;
        }

        private string Refresh(string number)
        {
            var refusal = Find(number, out var element) ?? Covered(element);
            if (refusal != null)
                return refusal;
            if (!(element.Target is ListView list))
                return "! [" + element.Number + "] is not a list that refreshes";
            return OnUi(() =>
            {
                if (!list.IsPullToRefreshEnabled)
                    return "! [" + element.Number + "] does not refresh by pulling";
                list.BeginRefresh();
                return null;
            });
        }

        /// <summary>
        /// Android's back button: dismisses the newest prompt, else closes the top popup, else
        /// goes to the page on top (which pops its navigation or modal page when it does not
        /// handle it); with nothing left to go back to, the app goes to the background.
        /// </summary>
        private string Back()
        {
            if (!Phone.Awake)
                return "! the app is in the background: resume first";
            if (Phone.Screen.Answer(null))
                return null;
            return OnUi(() =>
            {
                if (PopupNavigation.Instance.PopupStack.Count > 0)
                {
                    Observe(PopupNavigation.Instance.PopAsync());
                    return null;
                }
                var application = Application.Current;
                var main = application?.MainPage;
                if (main == null)
                    return "! no page is shown";
                var modal = main.Navigation.ModalStack.LastOrDefault();
                var root = modal ?? main;
                if (root.SendBackButtonPressed())
                    return null;
                if (modal != null)
                {
                    Observe(main.Navigation.PopModalAsync());
                    return null;
                }
                // With nothing left to go back to, the activity here is only paused. On Android a
                // back press on the root activity at least also stops it (onStop), and on releases
                // before Android 12 the default finishes it.
                _instrumentation.CallActivityOnPause(Activity);
                return "(back left the app: it is in the background; \"resume\" brings it back)";
            });
        }

        /// <summary>A tap outside the top popup.</summary>
        private string Outside()
        {
            if (Phone.Screen.Prompts.Count > 0)
                return Covered(null);
            return OnUi(() =>
            {
                var popup = PopupNavigation.Instance.PopupStack.LastOrDefault();
                if (popup == null)
                    return "! no popup is open";
                Observe(popup.SendBackgroundClick());
                return null;
            });
        }

        private string Answer(string text)
        {
            var prompt = Phone.Screen.Prompts.LastOrDefault();
            if (prompt == null)
                return "! no prompt is open";
            if (prompt.Kind == "date" && !FocusKeeper.TryDate(text, out _))
                return "! answer a date as yyyy-MM-dd (back dismisses it)";
            if (prompt.Kind == "time" && !FocusKeeper.TryTime(text, out _))
                return "! answer a time as HH:mm (back dismisses it)";
            Phone.Screen.Answer(text);
            return null;
        }

        private string Gps(string rest)
        {
            if (string.Equals(rest, "off", StringComparison.OrdinalIgnoreCase))
            {
                Phone.Gps = null;
                return null;
            }
            var parts = rest.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length != 2
                || !double.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out var latitude)
                || !double.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var longitude))
                return "! gps lat lon, or gps off";
            Phone.Gps = new DeviceStandIn.Position(latitude, longitude);
            return null;
        }

        /// <summary>The network changes as the system reports it: on the UI thread.</summary>
        private string Net(string state)
        {
            bool on;
            if (string.Equals(state, "on", StringComparison.OrdinalIgnoreCase))
                on = true;
            else if (string.Equals(state, "off", StringComparison.OrdinalIgnoreCase))
                on = false;
            else
                return "! net on or net off";
            OnUi(() => Phone.NetworkOn = on);
            return null;
        }

        private string Photo(string file)
        {
            file = file.Trim('"');
            if (file.Length == 0 || string.Equals(file, "none", StringComparison.OrdinalIgnoreCase))
            {
                Phone.PhotoFile = null;
                return null;
            }
            var path = Path.GetFullPath(file);
            if (!File.Exists(path))
                return "! no file " + path;
            Phone.PhotoFile = path;
            return null;
        }

        private string Allow(string rest)
        {
            var parts = rest.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length != 2 || !(parts[1].Equals("yes", StringComparison.OrdinalIgnoreCase) || parts[1].Equals("no", StringComparison.OrdinalIgnoreCase)))
                return "! allow NAME yes|no";
            lock (Phone.Permissions)
                Phone.Permissions[parts[0]] = parts[1].Equals("yes", StringComparison.OrdinalIgnoreCase);
            return null;
        }

        /// <summary>A push notification arrives and the user taps it (which brings a sleeping app back).</summary>
        private string Push(string rest)
        {
            var data = KeyValues(Words(rest));
            if (data == null)
                return "! push key=value ...";
            CrossFirebasePushNotification.Deliver(data, true);
            // Tapping it brings the app back to the foreground, after it has been handed over.
            if (!Phone.Awake)
                OnUi(() => _instrumentation.CallActivityOnResume(Activity));
            return null;
        }

        /// <summary>The data of key=value words, or null when a word has no key.</summary>
        private static Dictionary<string, object> KeyValues(IEnumerable<string> words)
        {
            var data = new Dictionary<string, object>();
            foreach (var pair in words)
            {
                var equals = pair.IndexOf('=');
                if (equals <= 0)
                    return null;
                data[pair.Substring(0, equals)] = pair.Substring(equals + 1);
            }
            return data;
        }

        /// <summary>Words split at spaces; double quotes keep spaces in a word and are dropped.</summary>
        private static IEnumerable<string> Words(string text)
        {
            var word = new StringBuilder();
            var quoted = false;
            var any = false;
            foreach (var c in text)
            {
                if (c == '"')
                {
                    quoted = !quoted;
                    any = true;
                }
                else if (c == ' ' && !quoted)
                {
                    if (any)
                        yield return word.ToString();
                    word.Clear();
                    any = false;
                }
                else
                {
                    word.Append(c);
                    any = true;
                }
            }
            if (any)
                yield return word.ToString();
        }

        private string Wait(string seconds)
        {
            if (!double.TryParse(seconds, NumberStyles.Float, CultureInfo.InvariantCulture, out var s) || s < 0)
                return "! wait S (seconds)";
            // The sleep blocks only this calling thread. Work already queued on the UI thread,
            // such as timers and continuations, keeps running meanwhile.
            Thread.Sleep(TimeSpan.FromSeconds(s));
            return null;
        }

        /// <summary>The element of that number in the last render, or why there is none.</summary>
        private string Find(string number, out ScreenElement element)
        {
            element = null;
            if (!int.TryParse(number, NumberStyles.None, CultureInfo.InvariantCulture, out var n))
                return "! give the number of an element, not \"" + number + "\"";
            element = _elements.FirstOrDefault(e => e.Number == n);
            return element == null ? "! no element [" + n + "] on the screen" : null;
        }

        /// <summary>Why the element can't be reached: a prompt or a popup over it; null when it can.</summary>
        private string Covered(ScreenElement element)
        {
            if (Phone.Screen.Prompts.Count > 0)
                return "! a prompt is open: answer it, or back";
            if (element == null ? _popupCount > 0 : element.Layer < _popupCount)
                return "! a popup covers it: back or outside closes the popup";
            return null;
        }

        /// <summary>Writes the page and the popups over it; returns the number of popups.</summary>
        private int ReadScreen(StringBuilder text, List<ScreenElement> elements)
        {
            var application = Application.Current;
            if (application?.MainPage == null)
            {
                text.AppendLine("(no page is shown)");
                return 0;
            }
            FocusKeeper.HookAll(application.MainPage);
            foreach (var modal in application.MainPage.Navigation.ModalStack)
                FocusKeeper.HookAll(modal);
            var chain = PageChain();
            var page = chain.Last();
            text.Append("== ").Append(PageReader.OneLine(page.Title)).Append(string.IsNullOrEmpty(page.Title) ? "(" : " (").Append(page.GetType().Name).Append(')')
                .Append(Phone.Awake ? string.Empty : " (in the background)").AppendLine(" ==");
            var tabs = chain.OfType<TabbedPage>().LastOrDefault();
            if (tabs != null)
            {
                var children = tabs.Children.ToList();
                text.Append("tabs: ").AppendLine(string.Join(" | ", children.Select((p, i) =>
                    (p == tabs.CurrentPage ? "*" : string.Empty) + i + " " + PageReader.OneLine(p.Title))));
            }
            var reader = new PageReader(elements, text);
            reader.Read(page, 0);
            var popups = PopupNavigation.Instance.PopupStack;
            for (var i = 0; i < popups.Count; i++)
            {
                FocusKeeper.HookAll(popups[i]);
                text.Append("-- popup ").Append(i + 1).Append(" (").Append(popups[i].GetType().Name).Append(")")
                    .Append(string.IsNullOrEmpty(popups[i].Title) ? string.Empty : " " + PageReader.OneLine(popups[i].Title)).AppendLine(" --");
                reader.Read(popups[i], i + 1);
            }
            return popups.Count;
        }

        /// <summary>The pages from the root on screen down to the page on top. UI thread.</summary>
        private static List<Page> PageChain()
        {
            var chain = new List<Page>();
            var main = Application.Current?.MainPage;
            if (main == null)
                return chain;
            for (Page page = main.Navigation.ModalStack.LastOrDefault() ?? main; page != null && !chain.Contains(page); )
            {
                chain.Add(page);
                switch (page)
                {
                    case FlyoutPage flyout:
                        page = flyout.IsPresented ? flyout.Flyout : flyout.Detail;
                        break;
                    case IPageContainer<Page> container:
                        page = container.CurrentPage;
                        break;
                    default:
                        page = null;
                        break;
                }
            }
            return chain;
        }

        private void Observe(Task task)
        {
            task.ContinueWith(t => Report("! error: " + Describe(t.Exception)), TaskContinuationOptions.OnlyOnFaulted);
        }

        private void Report(string message)
        {
            lock (_messages)
                _messages.Add(message);
        }

        /// <summary>Runs the action on the UI thread; an exception it throws is reported as a crash.</summary>
        private bool OnUi(Action action)
        {
            return OnUi(() =>
            {
                action();
                return true;
            });
        }

        private T OnUi<T>(Func<T> function)
        {
            var result = default(T);
            var task = Phone.MainThread.Run((Action)(() => result = function()));
            try
            {
                if (!task.Wait(MaxWait))
                {
                    Report("! the UI thread did not answer within " + MaxWait.TotalSeconds + " s");
                    return default(T);
                }
            }
            catch (AggregateException ex)
            {
                Console.Error.WriteLine(ex.InnerException);
                Report("! error: " + Describe(ex));
                return default(T);
            }
            return result;
        }

        /// <summary>One line: the exception's type and message, and where it was thrown.</summary>
        private static string Describe(Exception error)
        {
            while ((error is AggregateException || error is TargetInvocationException) && error.InnerException != null)
                error = error.InnerException;
            var where = error.StackTrace?.Split('\n').Select(l => l.Trim()).FirstOrDefault(l => l.Length > 0);
            return error.GetType().Name + ": " + PageReader.OneLine(error.Message) + (where == null ? string.Empty : " (" + where + ")");
        }
    }
}
