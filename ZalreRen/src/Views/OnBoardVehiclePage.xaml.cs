using ZalreRen.ViewModels;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace ZalreRen.Views
{
    /// <summary>
    /// Second onboarding step: the customer's vehicle. It shares the onboarding view model with
    /// the other steps through the locator.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OnBoardVehiclePage : ContentPageBase
    {
        public OnBoardVehiclePage() : base("")
        {
            InitializeComponent();
            On<iOS>().SetUseSafeArea(true);
        }

        /// <summary>
        /// Receives the model chosen on the model page as it closes.
        /// </summary>
        public void ModelInformationReady(string modelName, string modelId)
        {
            ((OnBoardViewModel)BindingContext).ModelName = modelName;
            ((OnBoardViewModel)BindingContext).ModelCode = modelId;
        }
    }
}
