/*
 * Shows a vehicle model picker and, when it leaves the screen, passes the picked model's name and
 * id to the page under it in the app's navigation stack. An onboarding page is looked for first,
 * and a vehicle detail page only if none is found. On iOS, tapping a list item also hides the
 * keyboard.
 */
namespace ZalreRen.Views {
    using System.Collections.Generic;
    using ZalreRen.DependencyServices;
    using ZalreRen.Models;
    using ZalreRen.ViewModels;
    using CommonServiceLocator;
    using Xamarin.Forms;
    
    
    public partial class ModelSelectionPage : ZalreRen.Views.ContentPageBase {
        
        public ModelSelectionPage() : base("Vehicle") {
            InitializeComponent();
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(On<Xamarin.Forms.PlatformConfiguration.iOS>(), true);
        }
        
        /// <summary>
        /// Only the platform check runs here; item selection itself is read later from the view
        /// model.
        /// </summary>
        private void Handle_ItemTapped(object sender, ItemTappedEventArgs e) {
            if (ServiceLocator.Current.GetInstance<IDeviceInfo>().GetPlatform() == Device.iOS) {
                DependencyService.Get<IKeyboardHelper>().HideKeyboard();
            }
        }
        
        protected override void OnDisappearing() {
            base.OnDisappearing();
            // BindingContext must be a ModelSelectionViewModel, or this cast throws.
            VehicleModel selectedModel = ((ModelSelectionViewModel)BindingContext).VehicleModelSelectedReal;
            IReadOnlyList<Xamarin.Forms.Page> navigationStack = ((NavigationPage)Application.Current.MainPage).Navigation.NavigationStack;
            // With three pages, lastIndex is 2, so index 2 is checked and then index 1, whether or
            // not this page still sits on top.
            int lastIndex = navigationStack.Count - 1;
            OnBoardVehiclePage onBoardPage = navigationStack[lastIndex] as OnBoardVehiclePage;
            if (onBoardPage == null && lastIndex > 0) {
                onBoardPage = navigationStack[lastIndex - 1] as OnBoardVehiclePage;
            }
            // Once an onboarding page is found, no detail page is looked for, even when there is
            // no usable selection.
            if (onBoardPage != null) {
                // A model with no name is not passed on.
                if (selectedModel?.ModelName != null) {
                    onBoardPage.ModelInformationReady(selectedModel.ModelName, selectedModel.Id);
                    return;
                }
            } else {
                VehicleDetailPage detailPage = navigationStack[lastIndex] as VehicleDetailPage;
                if (detailPage == null && lastIndex > 0) {
                    detailPage = navigationStack[lastIndex - 1] as VehicleDetailPage;
                }
                if (detailPage != null && selectedModel?.ModelName != null) {
                    detailPage.ModelInformationReady(selectedModel.ModelName, selectedModel.Id);
                }
            }
        }
    }
}
