/*
 * Builds the appointment promo selection page from compiled XAML with iOS safe-area insets; one
 * constructor leaves the binding context unset, the other binds the given view model.
 */
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

using ZalreRen.Components;
using ZalreRen.Resources;
using ZalreRen.ViewModels.Appointment;

namespace ZalreRen.Views.Appointment
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PromoSelectionPage : ContentPageBase
    {
        #region Constructors

        public PromoSelectionPage() : base("Appointment")
        {
            InitializeComponent();

            // Keeps iOS content clear of notch and home-indicator areas; other platforms ignore
            // it.
            On<iOS>().SetUseSafeArea(true);
        }

        public PromoSelectionPage(PromoSelectionViewModel promoSelectionViewModel) : base("Appointment")
        {
            InitializeComponent();
            On<iOS>().SetUseSafeArea(true);
            // Set after InitializeComponent, so the XAML bindings already exist and pick up the
            // view model.
            BindingContext = promoSelectionViewModel;
        }

        #endregion

    }
}
