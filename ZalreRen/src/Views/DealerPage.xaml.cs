using ZalreRen.ViewModels;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Application = Xamarin.Forms.Application;
using TabbedPage = Xamarin.Forms.TabbedPage;

namespace ZalreRen.Views
{
    /// <summary>
    /// Dealer page. Full information about a concessionaire
    /// </summary>
    public partial class DealerPage : ContentPageBase
    {
        private string _dealerId;
        public bool IsLoadPromotion { get; set; }

        /// <summary>
        /// The parameterless form is the tab instance. It keeps the search button and hides the
        /// back icon.
        /// </summary>
        public DealerPage() : base("")
        {
            InitializeComponent();
            On<Xamarin.Forms.PlatformConfiguration.iOS>().SetUseSafeArea(true);

            (BindingContext as DealerViewModel).SetDealerPage(this);
            NavigationHeader.HideIcon();
            NavigationHeader.IsDealer();
            (BindingContext as DealerViewModel).InitialLoad();
            IsLoadPromotion = false;
        }

        public DealerPage(string id) : base("")
        {
            InitializeComponent();
            On<Xamarin.Forms.PlatformConfiguration.iOS>().SetUseSafeArea(true);

            (BindingContext as DealerViewModel).SetDealerPage(this);
            // A non-null id disables the one-time load in OnAppearing. This page relies on
            // InitialLoad(id) and RefreshPage for its data.
            _dealerId = id;
            SearchButton.IsVisible = false;
            NavigationHeader.ShowIcon();
            MainLabel.Color = (Color)Application.Current.Resources["ValviviaDarkGrayColor"];
            (BindingContext as DealerViewModel).InitialLoad(id);
            
        }

        /// <summary>
        /// When it appears loads the information of a page. 
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // A null id marks the tab instance. It loads promotions only on its first appearance,
            // and the flag blocks reloads on later visits.
            if (_dealerId == null && !IsLoadPromotion)
            {
                await (BindingContext as DealerViewModel).Load(_dealerId);
                IsLoadPromotion = true;
            }
                
            // En caso de que venga de una cita previa actualizamos el label de la cita previa acorde con la información del viewmodel.
            if ((BindingContext as DealerViewModel).HasAppointment())
            {
                MainLabel.ActionText = "Ver tu Cita Previa";
            }
            else
            {
                MainLabel.ActionText = "Cita Previa";
            }

            (BindingContext as DealerViewModel).HandleCoronavirusAlert();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            var mustRefresh = (BindingContext as DealerViewModel).MustRefresh;

            if (mustRefresh)
            {
                // Assumes MainPage is a NavigationPage; any other root page makes this cast null
                // and throws here.
                var routes = (Application.Current.MainPage as Xamarin.Forms.NavigationPage).Navigation.NavigationStack;
                int last = routes.Count - 1;

                // The tabbed page is taken from the top of the stack, or the entry below it when
                // this page was pushed over it.
                var tabbedPage = routes[last] as TabbedPage;

                if (tabbedPage == null)
                {
                    tabbedPage = routes[last-1] as TabbedPage;
                }

                // Only the third tab is refreshed. Reordering the tabs breaks this silently,
                // because a non-DealerPage yields null.
                var DealerPage = tabbedPage?.Children[2] as DealerPage;

                if(DealerPage != null)
                {
                    DealerPage?.ModelInformationReady(mustRefresh);
                }
                
            }
        }

        /// <summary>
        /// Reloads, as the tab appears again, only when the caller passes true. Called on the tab
        /// instance by a pushed DealerPage as it disappears.
        /// </summary>
        public void ModelInformationReady(bool mustRefresh)
        {
            if(mustRefresh)
            {
                // The tab loads the new favourite, promotions included, as it appears again.
                IsLoadPromotion = false;
            }
        }

        public async Task RefreshPage()
        {
            // Errors are logged and swallowed, so callers never see a failed reload.
            try
            {
                await (BindingContext as DealerViewModel).Load(_dealerId);
            }
            catch (Exception e)
            {
                Library.Logging.Log.Error(GetType().Name, "Error refreshing page.", e);
            }
        }
    }
}
