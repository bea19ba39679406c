/*
 * A tappable action control whose bindable properties for text, background colour, text colour and
 * command path are each pushed by a static change callback onto the Label and Button built from
 * XAML. Callbacks fire only when a value differs from the current one, so properties left at their
 * defaults never touch the inner views. The Command callback turns a binding path into a tap
 * recognizer shared by both views.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZalreRen.Components
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainActionView : ContentView
    {
        /// <summary>
        /// Because the default is an empty string, the label text is not written by this property
        /// until a different value is set.
        /// </summary>
        public static readonly BindableProperty ActionTextProperty =
            BindableProperty.Create(nameof(ActionText), typeof(string), typeof(MainActionView), string.Empty, BindingMode.TwoWay,
                propertyChanged: ActionTextPropertyChanged);

        /// <summary>
        /// This default is read from application resources when the type is first used, so the
        /// resource must already be loaded by then.
        /// </summary>
        public static readonly BindableProperty ColorProperty =
            BindableProperty.Create(nameof(Color), typeof(Color), typeof(MainActionView), (Color)App.Current.Resources["ValviviaRedColor"], BindingMode.TwoWay,
                propertyChanged: ColorSourcePropertyChanged);

        /// <summary>
        /// The default is the white text set in XAML, so any other colour fires the change callback.
        /// </summary>
        public static readonly BindableProperty TextColorProperty =
            BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(MainActionView), Color.White, BindingMode.TwoWay,
                propertyChanged: TextColorSourcePropertyChanged);

        /// <summary>
        /// Holds the name of a command property to bind to, not a command object; while it stays
        /// empty no tap recognizer is attached.
        /// </summary>
        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(string), typeof(MainActionView), string.Empty, BindingMode.TwoWay,
                propertyChanged: CommandPropertyChanged);

        public string ActionText
        {
            get => (string)GetValue(ActionTextProperty);
            set => SetValue(ActionTextProperty, value);
        }

        public Color Color
        {
            get => (Color)GetValue(ColorProperty);
            set => SetValue(ColorProperty, value);
        }

        public Color TextColor
        {
            get => (Color)GetValue(TextColorProperty);
            set => SetValue(TextColorProperty, value);
        }

        public string Command
        {
            get => (string)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public MainActionView()
        {
            InitializeComponent();
        }

        static void ActionTextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            (bindable as MainActionView).Label.Text = newValue.ToString();
        }

        static void ColorSourcePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            (bindable as MainActionView).Button.BackgroundColor = (Color)newValue;
        }
        static void TextColorSourcePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            (bindable as MainActionView).Label.TextColor = (Color)newValue;
        }

        static void CommandPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var mainActionView = (MainActionView)bindable;
            var tapGestureRecognizer = new TapGestureRecognizer();
            // For example, Command = "SaveCommand" binds the recognizer's Command to SaveCommand
            // on the binding context of the views it is added to.
            tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(newValue.ToString(), BindingMode.TwoWay));

            // Clearing first makes a later change of Command replace the earlier recognizer
            // instead of adding a second one, which would run both commands on one tap.
            mainActionView.Label.GestureRecognizers.Clear();
            mainActionView.Button.GestureRecognizers.Clear();
            // One recognizer instance is added to both views, so a tap on the label or the button
            // runs the same command.
            mainActionView.Label.GestureRecognizers.Add(tapGestureRecognizer);
            mainActionView.Button.GestureRecognizers.Add(tapGestureRecognizer);
        }
    }
}
