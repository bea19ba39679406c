/*
 * Header bar whose three bindable string properties push their values into the XAML children
 * Label, Icon and BoxView through static change handlers, while the public methods change label
 * layout or icon visibility directly. Command holds a binding path, not a command object: each
 * change builds a tap recognizer bound to that path and attaches it to all three children.
 */
using Xamarin.Forms;

namespace ZalreRen.Components
{
    public partial class HeaderNavigationView : ContentView
    {
        #region BindableProperties

        /// <summary>
        /// Default is string.Empty, so the handler runs only when a different value is set; null
        /// leaves the title empty.
        /// </summary>
        public static readonly BindableProperty NavigationTextProperty =
     BindableProperty.Create("NavigationText", typeof(string), typeof(HeaderNavigationView), defaultValue: string.Empty, propertyChanged: NavigationTextPropertyChanged, defaultBindingMode: BindingMode.TwoWay);
        public string NavigationText
        {
            get
            {
                return (string)GetValue(NavigationTextProperty);
            }
            set
            {
                SetValue(NavigationTextProperty, value);
            }
        }

        /// <summary>
        /// Default is string.Empty, so the handler only runs once a different source is set.
        /// </summary>
        public static readonly BindableProperty IconSourceProperty =
     BindableProperty.Create("IconSource", typeof(string), typeof(HeaderNavigationView), defaultValue: string.Empty, propertyChanged: IconSourcePropertyChanged, defaultBindingMode: BindingMode.TwoWay);
        public string IconSource
        {
            get
            {
                return (string)GetValue(IconSourceProperty);
            }
            set
            {
                SetValue(IconSourceProperty, value);
            }
        }

        /// <summary>
        /// Takes a path such as "BackCommand"; each new value rebuilds the tap handling.
        /// </summary>
        public static readonly BindableProperty CommandProperty =
     BindableProperty.Create("Command", typeof(string), typeof(HeaderNavigationView), defaultValue: string.Empty, propertyChanged: CommandPropertyChanged, defaultBindingMode: BindingMode.TwoWay);
        public string Command
        {
            get
            {
                return (string)GetValue(CommandProperty);
            }
            set
            {
                SetValue(CommandProperty, value);
            }
        }

        #endregion

        public HeaderNavigationView()
        {
            InitializeComponent();
        }

        public void IsChat()
        {
            // Equal 120-unit side margins take 240 units from the title's width.
            Label.Margin = new Thickness(120, 0, 120, 0);
        }

        public void IsDealer()
        {
            // Pairs a 30-unit horizontal margin with start alignment, putting the title at the
            // left.
            Label.Margin = new Thickness(30, 0);
            Label.HorizontalOptions = LayoutOptions.Start;
        }

        public void HideIcon()
        {
            Icon.IsVisible = false;
        }

        public void ShowIcon()
        {
            Icon.IsVisible = true;
        }

        #region Methods BindingProperties

        private static void NavigationTextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (HeaderNavigationView)bindable;
            control.Label.Text = newValue?.ToString();
        }

        private static void IconSourcePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (HeaderNavigationView)bindable;
            // The string converts implicitly to an ImageSource.
            control.Icon.Source = newValue.ToString();
        }

        private static void CommandPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (HeaderNavigationView)bindable;
            var tapGesture = new TapGestureRecognizer();
            // The path is resolved against the recognizer's binding context, not against this
            // view's properties.
            tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, newValue.ToString(), BindingMode.TwoWay);

            // Clearing first keeps repeated changes from stacking recognizers that would fire old
            // and new commands together.
            control.Icon.GestureRecognizers.Clear();
            control.BoxView.GestureRecognizers.Clear();
            control.Label.GestureRecognizers.Clear();

            // One recognizer is shared, so a tap on the icon, box or label runs the same command.
            control.Icon.GestureRecognizers.Add(tapGesture);
            control.BoxView.GestureRecognizers.Add(tapGesture);
            control.Label.GestureRecognizers.Add(tapGesture);
        }

        #endregion
    }
}
