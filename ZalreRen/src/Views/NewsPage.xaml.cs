using ZalreRen.ViewModels;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace ZalreRen.Views
{
    /// <summary>
    /// The dealer's news. It reads the shared dealer view model and only lists what that model already loaded.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewsPage : ContentPageBase
    {
        public NewsPage(DealerViewModel dealerViewModel) : base("")
        {
            InitializeComponent();
            On<iOS>().SetUseSafeArea(true);
            BindingContext = dealerViewModel;
        }
    }
}
