namespace ZalreRen.Views.Appointment {

public partial class DayHoursPage : ContentPageBase {
	
	public DayHoursPage() : 
			base("Appointment") {
		this.InitializeComponent();
		global::Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(this.On<global::Xamarin.Forms.PlatformConfiguration.iOS>(), true);
	}
	
	public DayHoursPage(global::ZalreRen.ViewModels.Appointment.DayHoursViewModel dayHoursViewModel) : 
			base("Appointment") {
		this.InitializeComponent();
		global::Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(this.On<global::Xamarin.Forms.PlatformConfiguration.iOS>(), true);
		this.BindingContext = dayHoursViewModel;
	}
}
}
