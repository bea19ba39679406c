// The device screen stand-in (the host's part: no Android device exists here): keyboard focus and the pickers' dialogs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using DeviceStandIn;
using Xamarin.Forms;

namespace DeviceScreen
{
    /// <summary>
    /// What the platform's text fields and pickers do with focus: one of them holds it at a
    /// time (Focused / Unfocused), and a picker that gets it opens its dialog on the phone's
    /// screen (kind "date", "time" or "picker"); the answer sets its value and the dialog's
    /// closing takes the focus away again. Runs on the UI thread.
    /// </summary>
    internal static class FocusKeeper
    {
        private static readonly ConditionalWeakTable<VisualElement, object> Hooked = new ConditionalWeakTable<VisualElement, object>();
        private static VisualElement _focused;

        /// <summary>Hooks the element and everything in it, visible or not.</summary>
        public static void HookAll(Element root)
        {
            if (root == null)
                return;
            Hook(root);
            foreach (var child in ((IElementController)root).LogicalChildren.ToList())
                HookAll(child);
        }

        /// <summary>Lets the element take focus, if it is one that can.</summary>
        public static void Hook(Element element)
        {
            if (!(element is InputView || element is Picker || element is DatePicker || element is TimePicker))
                return;
            var visual = (VisualElement)element;
            if (Hooked.TryGetValue(visual, out _))
                return;
            Hooked.Add(visual, null);
            visual.FocusChangeRequested += OnFocusChangeRequested;
        }

        private static void OnFocusChangeRequested(object sender, VisualElement.FocusRequestArgs e)
        {
            var element = (VisualElement)sender;
            e.Result = true;
            if (!e.Focus)
            {
                if (_focused == element)
                    _focused = null;
                element.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
                return;
            }
            if (element.IsFocused)
                return;
            var previous = _focused;
            _focused = element;
            if (previous != null && previous != element && previous.IsFocused)
                previous.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
            element.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, true);
            OpenDialog(element);
        }

        private static void OpenDialog(VisualElement element)
        {
            switch (element)
            {
                case DatePicker date:
                    Close(date, Phone.Screen.Ask("date", null, date.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)), answer =>
                    {
                        if (TryDate(answer, out var picked))
                            date.Date = picked < date.MinimumDate ? date.MinimumDate : picked > date.MaximumDate ? date.MaximumDate : picked;
                    });
                    break;
                case TimePicker time:
                    Close(time, Phone.Screen.Ask("time", null, time.Time.ToString(@"hh\:mm", CultureInfo.InvariantCulture)), answer =>
                    {
                        if (TryTime(answer, out var picked))
                            time.Time = picked;
                    });
                    break;
                case Picker picker:
                    Close(picker, Phone.Screen.Ask("picker", picker.Title, null, picker.Items.ToArray()), answer =>
                    {
                        var index = FindItem(picker.Items, answer);
                        if (index >= 0)
                            picker.SelectedIndex = index;
                    });
                    break;
            }
        }

        /// <summary>When the dialog is answered (or dismissed, null), sets the value and drops the focus.</summary>
        private static void Close(VisualElement element, System.Threading.Tasks.Task<string> dialog, Action<string> set)
        {
            dialog.ContinueWith(answer =>
            {
                Action close = () =>
                {
                    if (answer.Result != null)
                        set(answer.Result);
                    element.Unfocus();
                };
                if (Phone.MainThread.IsCurrent)
                    close();
                else
                    Phone.MainThread.Invoke(close);
            }, System.Threading.Tasks.TaskContinuationOptions.ExecuteSynchronously);
        }

        /// <summary>A date as yyyy-MM-dd.</summary>
        public static bool TryDate(string text, out DateTime date)
        {
            return DateTime.TryParseExact((text ?? string.Empty).Trim(), "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out date);
        }

        /// <summary>A time of day as HH:mm.</summary>
        public static bool TryTime(string text, out TimeSpan time)
        {
            time = default(TimeSpan);
            if (!DateTime.TryParseExact((text ?? string.Empty).Trim(), new[] { "H:mm", "HH:mm" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out var clock))
                return false;
            time = clock.TimeOfDay;
            return true;
        }

        /// <summary>The index of the item with that text, else the one containing it, else the text as an index (from 0); -1 when none.</summary>
        public static int FindItem(IList<string> items, string text)
        {
            text = (text ?? string.Empty).Trim();
            for (var i = 0; i < items.Count; i++)
                if (string.Equals(items[i]?.Trim(), text, StringComparison.OrdinalIgnoreCase))
                    return i;
            for (var i = 0; i < items.Count; i++)
                if (text.Length > 0 && items[i] != null && items[i].IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0)
                    return i;
            if (int.TryParse(text, NumberStyles.None, CultureInfo.InvariantCulture, out var index) && index < items.Count)
                return index;
            return -1;
        }
    }
}
