/*
 * A compiled XAML page with two constructors, both passing "Appointment" to the base page; only
 * the second assigns a binding context.
 */
using Plugin.FirebasePushNotification;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZalreRen.ViewModels.Appointment;

namespace ZalreRen.Views.Appointment
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AssessorPage : ContentPageBase
    {
        /// <summary>
        /// Leaves BindingContext unset, so XAML bindings resolve only once a context is assigned or
        /// inherited later.
        /// </summary>
        public AssessorPage() : base("Appointment")
        {
            InitializeComponent();
        }

        public AssessorPage(AssesorsViewModel assesorsViewModel) : base("Appointment")
        {
            InitializeComponent();
            BindingContext = assesorsViewModel;
        }
    }
}
