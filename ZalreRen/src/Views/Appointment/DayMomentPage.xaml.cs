/*
 * Code-behind for a Xamarin.Forms page: both constructors load the XAML layout and turn on the iOS
 * safe area, and the second also binds the page to a given appointment view model.
 */
using ZalreRen.ViewModels;
using ZalreRen.ViewModels.Appointment;
using ZalreRen.Views;

using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace ZalreRen.Views.Appointment
{
    public partial class DayMomentPage : ContentPageBase
    {

        public DayMomentPage() : base("Appointment")
        {
            InitializeComponent();
            // On iOS, keeps the content clear of the notch and status bar.
            On<iOS>().SetUseSafeArea(true);
        }
        public DayMomentPage(AppointmentBaseViewModel appointmentBaseViewModel) : base("Appointment")
        {
            InitializeComponent();
            On<iOS>().SetUseSafeArea(true);
            // Set after InitializeComponent, so the XAML bindings resolve against this view model.
            BindingContext = appointmentBaseViewModel;

        }
    }
}
