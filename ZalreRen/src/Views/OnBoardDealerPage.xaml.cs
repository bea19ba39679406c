using ZalreRen.ViewModels;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace ZalreRen.Views
{
    /// <summary>
    /// Choice of the favourite dealer: the last onboarding step (state 0), or the root page when
    /// the favourite dealer no longer exists (state 1).
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OnBoardDealerPage : ContentPageBase
    {
        private bool _loaded;

        public OnBoardDealerPage(int dealerState) : base("")
        {
            InitializeComponent();
            On<iOS>().SetUseSafeArea(true);

            ((OnBoardViewModel)BindingContext).DealerState = dealerState;

            // In state 1 this page is the root, so there is nothing to go back to and no
            // onboarding steps to show.
            if (dealerState == 1)
            {
                BackButton.IsVisible = false;
                Steps.IsVisible = false;
            }
        }

        /// <summary>
        /// Loads the dealers only on the first appearance, so a dealer chosen on the map is kept
        /// when the map closes.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            if (_loaded)
            {
                return;
            }

            _loaded = true;
            await ((OnBoardViewModel)BindingContext).Load();
        }

        /// <summary>
        /// Receives the dealer chosen on the dealers map as it closes; a null id changes nothing.
        /// </summary>
        public void DealerInformationReady(string dealerId)
        {
            if (dealerId != null)
            {
                ((OnBoardViewModel)BindingContext).SetDealer(dealerId);
            }
        }
    }
}
