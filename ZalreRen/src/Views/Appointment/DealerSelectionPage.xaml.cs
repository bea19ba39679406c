using Acr.UserDialogs;
using ZalreRen.ViewModels.Appointment;
using Autofac;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace ZalreRen.Views.Appointment
{
    public partial class DealerSelectionPage : ContentPageBase
    {
        public DealerSelectionPage()
            : base("Appointment")
        {
            InitializeComponent();
            // Using the safe area keeps page content clear of the iOS status bar and notch
            // regions.
            On<iOS>().SetUseSafeArea(true);
        }

        /// <summary>
        /// Takes the view model as a parameter, so DealerInformationReady can reach it through
        /// BindingContext.
        /// </summary>
        public DealerSelectionPage(DealerSelectionViewModel dealerSelectionViewModel)
            :base("Appointment")
        {
            InitializeComponent();
            On<iOS>().SetUseSafeArea(true);
            BindingContext = dealerSelectionViewModel;
        }

        /// <summary>
        /// Passes a dealer id to the view model; the cast throws InvalidCastException if
        /// BindingContext is not a DealerSelectionViewModel.
        /// </summary>
        public void DealerInformationReady(string dealerId)
        {
            // A null id is ignored, and the view model is not called.
            if (dealerId != null)
            {
                ((DealerSelectionViewModel)BindingContext).SetDealer(dealerId);
            }

        }
    }
}
