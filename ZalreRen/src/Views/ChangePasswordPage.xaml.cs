using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace ZalreRen.Views
{
    /// <summary>
    /// Asks for the account e-mail and requests the password recovery mail. The view model comes
    /// from the locator in XAML.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChangePasswordPage : ContentPageBase
    {
        public ChangePasswordPage() : base("")
        {
            InitializeComponent();
            On<iOS>().SetUseSafeArea(true);
        }
    }
}
