using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace ZalreRen.Views
{
    /// <summary>
    /// Start page when credentials are stored. It shows a spinner while the start flow signs in
    /// and replaces MainPage with the page the account needs.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoadingPage : ContentPageBase
    {
        private bool _flowStarted;

        public LoadingPage() : base("")
        {
            InitializeComponent();
            On<iOS>().SetUseSafeArea(true);
        }

        /// <summary>
        /// Runs the start flow once; the flow itself sets the next MainPage.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            if (_flowStarted)
            {
                return;
            }

            _flowStarted = true;
            await new FlowApplicationClass().ManageFlow();
        }
    }
}
