/*
 * Builds a page from compiled XAML, passes "Appointment" to the base page and keeps content inside
 * the iOS safe area. Only the second constructor supplies a view model.
 */
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using ZalreRen.ViewModels.Appointment;

namespace ZalreRen.Views.Appointment
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InsuranceTypeSelectionPage : ContentPageBase
    {
        public InsuranceTypeSelectionPage() : base("Appointment")
        {
            InitializeComponent();

            On<iOS>().SetUseSafeArea(true);
        }

        public InsuranceTypeSelectionPage(InsuranceTypeSelectionViewModel insuranceTypeSelectionViewModel) : base("Appointment")
        {
            InitializeComponent();

            On<iOS>().SetUseSafeArea(true);

            // XAML bindings resolve against this view model once it becomes the binding context.
            BindingContext = insuranceTypeSelectionViewModel;
        }
    }
}
