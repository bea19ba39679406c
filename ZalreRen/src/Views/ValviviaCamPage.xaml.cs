using ZalreRen.ViewModels;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace ZalreRen.Views
{
    /// <summary>
    /// The Valvivia CAM videos of the customer's vehicles; tapping one opens its video page.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ValviviaCamPage : ContentPageBase
    {
        public ValviviaCamPage(ValviviaCamViewModel valviviaCamViewModel) : base("")
        {
            InitializeComponent();
            On<iOS>().SetUseSafeArea(true);
            BindingContext = valviviaCamViewModel;
        }
    }
}
