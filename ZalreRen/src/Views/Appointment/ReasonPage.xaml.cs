/*
 * Lays out the page from its compiled XAML and keeps content inside the iOS safe area; the second
 * constructor also binds the page to a supplied reasons view model.
 */
using ZalreRen.ViewModels.Appointment;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace ZalreRen.Views.Appointment
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReasonPage : ContentPageBase
    {
        /// <summary>
        /// Leaves BindingContext unset, so XAML bindings have no source until a caller assigns one.
        /// </summary>
        public ReasonPage() : base("Appointment")
        {
            InitializeComponent();
            On<iOS>().SetUseSafeArea(true);
        }
        public ReasonPage(ReasonsViewModel reasonsViewModel) : base("Appointment")
        {
            InitializeComponent();
            On<iOS>().SetUseSafeArea(true);
            // Assigned after InitializeComponent, so the XAML bindings resolve against this view
            // model.
            this.BindingContext = reasonsViewModel;
        }
    }
}
