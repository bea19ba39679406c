using ZalreRen.ViewModels;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace ZalreRen.Views
{
    /// <summary>
    /// One event in full, with a request for more information through the dealer chat.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EventsDetailPage : ContentPageBase
    {
        public EventsDetailPage(EventsViewModel eventsViewModel) : base("")
        {
            InitializeComponent();
            On<iOS>().SetUseSafeArea(true);
            BindingContext = eventsViewModel;
        }
    }
}
