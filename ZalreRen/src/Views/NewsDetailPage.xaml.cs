using ZalreRen.ViewModels;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace ZalreRen.Views
{
    /// <summary>
    /// One news item in full, with a request for more information through the dealer chat.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewsDetailPage : ContentPageBase
    {
        public NewsDetailPage(NewsViewModel newsViewModel) : base("")
        {
            InitializeComponent();
            On<iOS>().SetUseSafeArea(true);
            BindingContext = newsViewModel;
        }
    }
}
