namespace ZalreRen.Views
{

    using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
    using Xamarin.Forms.PlatformConfiguration;
    using Xamarin.Forms.Xaml;

    /// <summary>
    /// Register page.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RegisterPage : ContentPageBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RegisterPage"/> class.
        /// </summary>
        public RegisterPage() : base(string.Empty)
        {
            // Builds the controls declared in RegisterPage.xaml; the binding context comes from
            // the XAML, not from this constructor.
            this.InitializeComponent();
            // Keeps the full-screen layout out of the notch and home indicator areas on iOS.
            On<iOS>().SetUseSafeArea(true);
        }
    }
}
