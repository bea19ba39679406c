using ZalreRen.ViewModels;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace ZalreRen.Views
{
    /// <summary>
    /// One service of the dealer's service card, with a request for more information through the dealer chat.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CardServiceDetailPage : ContentPageBase
    {
        public CardServiceDetailPage(CardServiceViewModel cardServiceViewModel) : base("")
        {
            InitializeComponent();
            On<iOS>().SetUseSafeArea(true);
            BindingContext = cardServiceViewModel;
        }
    }
}
