using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace ZalreRen.Views
{
    /// <summary>
    /// The customer's notifications in the order the server sends them. The view model loads them
    /// itself when it is created.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NotificationsPage : ContentPageBase
    {
        public NotificationsPage() : base("")
        {
            InitializeComponent();
            On<iOS>().SetUseSafeArea(true);
        }
    }
}
