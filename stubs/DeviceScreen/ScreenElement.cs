// The device screen stand-in (the host's part: no Android device exists here): one numbered line of the screen.
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;

namespace DeviceScreen
{
    /// <summary>
    /// What a numbered line of the screen shows.
    /// </summary>
    public enum ElementKind
    {
        Label,
        Entry,
        Editor,
        Button,
        ImageButton,
        Tappable,
        Switch,
        CheckBox,
        Picker,
        DatePicker,
        TimePicker,
        List,
        Item,
        Image,
        Carousel,
        Map,
        Pin,
        Busy
    }

    /// <summary>
    /// A numbered line of the screen as last rendered: what it is, the text it shows and the
    /// element (or map pin) behind it.
    /// </summary>
    public class ScreenElement
    {
        /// <summary>The number shown in brackets, from 1.</summary>
        public int Number { get; internal set; }

        public ElementKind Kind { get; internal set; }

        /// <summary>The text a tap by text matches: label text, button text, placeholder, image name.</summary>
        public string Text { get; internal set; }

        /// <summary>The line after the number.</summary>
        public string Line { get; internal set; }

        /// <summary>0 for the page, 1 and up for the popups over it.</summary>
        public int Layer { get; internal set; }

        /// <summary>The Forms element, the list item's cell or view, or the map pin.</summary>
        public object Target { get; internal set; }

        /// <summary>The tappable view or list item this line lies in, which a tap on it reaches.</summary>
        public ScreenElement Owner { get; internal set; }

        /// <summary>The item of a list line (its binding context).</summary>
        public object Item { get; internal set; }

        /// <summary>The ListView, ItemsView or layout of a list item.</summary>
        internal object Container { get; set; }

        internal int Group { get; set; } = -1;

        internal int Index { get; set; }

        internal Cell Cell { get; set; }

        /// <summary>The view made for a list item from its template.</summary>
        internal View ItemView { get; set; }

        internal Map Map { get; set; }

        public override string ToString() => "[" + Number + "] " + Line;
    }
}
