using System;
using System.Threading.Tasks;
using ZalreRen.Library.Contracts;
using ZalreRen.Library.Logging;
using ZalreRen.Resources;
using ZalreRen.ViewModels;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace ZalreRen.Views
{
    /// <summary>
    /// Follows an open assistance on the map: the crane pin, the user's position, the status and
    /// the estimated time, refreshed every 30 seconds while the page is shown.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AssistanceMapPage : ContentPageBase
    {
        private readonly string _assistanceAssignedId;
        private readonly IAssistanceService _assistanceService;
        private bool _isShown;
        private int _refreshRound;

        public AssistanceMapPage(string assistanceAssignedId, string status, string estimatedTime, IAssistanceService assistanceService) : base("")
        {
            InitializeComponent();
            On<iOS>().SetUseSafeArea(true);

            _assistanceAssignedId = assistanceAssignedId;
            _assistanceService = assistanceService;
            ShowStatus(status, estimatedTime);
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            _isShown = true;
            // A page shown again before the previous wait ends starts a new round; the old loop
            // sees the changed number and stops.
            var round = ++_refreshRound;

            var assistanceViewModel = (AssistanceViewModel)BindingContext;
            assistanceViewModel.CreateUserLocationPin(map);
            assistanceViewModel.CreateAssistancePin(map);
            await assistanceViewModel.MoveToCurrentPositionAsync(map);

            // Stops once the page is no longer shown; OnAppearing starts it again.
            while (_isShown && round == _refreshRound)
            {
                await Task.Delay(30 * 1000);
                if (!_isShown || round != _refreshRound)
                {
                    break;
                }

                assistanceViewModel.CreateAssistancePin(map);
                await RefreshStatus();
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            _isShown = false;
        }

        /// <summary>
        /// The status comes from the customer's vehicle, as when the page opened ("Pendiente" for
        /// an assigned crane), the estimated time from the assistance. A failed request keeps the
        /// last status on screen.
        /// </summary>
        private async Task RefreshStatus()
        {
            try
            {
                var customer = ((AssistanceViewModel)BindingContext).Customer;
                var assigned = await _assistanceService.GetAssignedAssistanceAsync(customer.Id, customer.FavoriteVehicleId);
                var assistance = await _assistanceService.GetAssistanceLocationAsync(_assistanceAssignedId);
                if (assigned != null && assistance != null)
                {
                    ShowStatus(assigned.Status, assistance.EstimatedTime);
                }
            }
            catch (Exception ex)
            {
                Log.Error(GetType().Name, "Error refreshing assistance status.", ex, false);
            }
        }

        private void ShowStatus(string status, string estimatedTime)
        {
            StatusLabel.Text = Literals.InState + status;
            EstimatedTimeLabel.Text = estimatedTime;
        }
    }
}
