/*
 * Builds an appointment page from its XAML markup and turns on the iOS safe area so content keeps
 * clear of system bars; one constructor also binds a supplied view model.
 */
using System;
using ZalreRen.Resources;
using ZalreRen.ViewModels.Appointment;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace ZalreRen.Views.Appointment
{
    public partial class VehicleSelectionPage : ContentPageBase
    {
        public VehicleSelectionPage() : base("Appointment")
        {
            InitializeComponent();
            On<iOS>().SetUseSafeArea(true);
        }

        public VehicleSelectionPage(VehicleSelectionViewModel vehicleSelectionViewModel) : base("Appointment")
        {
            InitializeComponent();
            On<iOS>().SetUseSafeArea(true);
            // Setting the context after InitializeComponent lets the bindings created from XAML
            // pick up this view model through inheritance to child elements.
            BindingContext = vehicleSelectionViewModel;
        }

        void VehicleSelected(object sender, System.EventArgs args)
        {
          
        }
        
        void ThisPreventsListViewAnimation(object sender, System.EventArgs args)
        {

        }

    }
}
