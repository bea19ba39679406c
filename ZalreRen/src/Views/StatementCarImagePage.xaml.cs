using CommonServiceLocator;
using ZalreRen.Resources;
using ZalreRen.ViewModels;
using ZalreRen.ViewModels.Appointment;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace ZalreRen.Views
{
    /// <summary>
    /// Photo of the car's damage, from the camera or the gallery. Used on its own from the
    /// assistance page and as the optional photo step of an appointment.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StatementCarImagePage : ContentPageBase
    {
        /// <summary>
        /// Stand-alone form: the main action picks the photo.
        /// </summary>
        public StatementCarImagePage() : base("")
        {
            InitializeComponent();
            On<iOS>().SetUseSafeArea(true);
            BindingContext = ServiceLocator.Current.GetInstance<StatementCarImageViewModel>();
        }

        /// <summary>
        /// Appointment step: tapping the picture picks a photo, every photo taken is listed below
        /// it, and the main action goes on to the next step with or without photos.
        /// </summary>
        public StatementCarImagePage(CarImageSelectionViewModel carImageSelectionViewModel) : base("Appointment")
        {
            InitializeComponent();
            On<iOS>().SetUseSafeArea(true);
            BindingContext = carImageSelectionViewModel;

            ImagesList.SetBinding(ItemsView.ItemsSourceProperty, nameof(CarImageSelectionViewModel.Images));
            ImagesList.IsVisible = true;
            MainLabel.Command = nameof(CarImageSelectionViewModel.NextCommand);
            MainLabel.ActionText = Literals.Next;
        }
    }
}
