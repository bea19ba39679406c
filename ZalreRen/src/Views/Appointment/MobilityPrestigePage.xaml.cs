/*
 * Switches a page between two sections, Mobility and Prestige, by showing one section's box view
 * and list and hiding the other's. The active label is colored with the black resource color and
 * the inactive one with light gray. Both constructors start with the Prestige section hidden, and
 * the two tap handlers swap the state.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using ZalreRen.ViewModels.Appointment;
using Application = Xamarin.Forms.Application;
namespace ZalreRen.Views.Appointment {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MobilityPrestigePage : ContentPageBase {
        public MobilityPrestigePage() : base("Appointment") {
            InitializeComponent();
            On<iOS>().SetUseSafeArea(true);
            PrestigeBoxView.IsVisible = false;
            PrestigeListView.IsVisible = false;
        }
        /// <summary>
        /// InitializeComponent must run before the named elements are touched, because they stay
        /// null until then.
        /// </summary>
        public MobilityPrestigePage(MobilityPrestigeViewModel mobilityPrestigeViewModel) : base("Appointment") {
            InitializeComponent();
            On<iOS>().SetUseSafeArea(true);
            BindingContext = mobilityPrestigeViewModel;
            PrestigeBoxView.IsVisible = false;
            PrestigeListView.IsVisible = false;
        }
        void MobilityTapped(object sender, EventArgs args) {
            PrestigeBoxView.IsVisible = false;
            PrestigeListView.IsVisible = false;
            // Colors come from application resources, so a missing key or a non-Color value throws
            // here.
            PrestigeLabel.TextColor = (Color)Application.Current.Resources["ValviviaLightGrayColor"];
            MobilityBoxView.IsVisible = true;
            MobilityListView.IsVisible = true;
            MobilityLabel.TextColor = (Color)Application.Current.Resources["ValviviaBlackColor"];
        }
        /// <summary>
        /// Mirrors MobilityTapped, with the visibility and colors reversed.
        /// </summary>
        void PrestigeTapped(object sender, EventArgs args) {
            PrestigeBoxView.IsVisible = true;
            PrestigeListView.IsVisible = true;
            PrestigeLabel.TextColor = (Color)Application.Current.Resources["ValviviaBlackColor"];
            MobilityBoxView.IsVisible = false;
            MobilityListView.IsVisible = false;
            MobilityLabel.TextColor = (Color)Application.Current.Resources["ValviviaLightGrayColor"];
        }
    }
}
