/*
 * Code-behind for a XAML page that builds its compiled layout, then on iOS keeps content inside
 * the safe area.
 */
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace ZalreRen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OnBoardUserPage : ContentPageBase
    {
        public OnBoardUserPage() : base("")
        {
            InitializeComponent();
            // Applies only on iOS, padding content away from the notch and home indicator; other
            // platforms ignore it.
            On<iOS>().SetUseSafeArea(true);
        }
    }
}
