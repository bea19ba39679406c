using ZalreRen.Components;
using ZalreRen.Resources;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace ZalreRen.Views
{
    public partial class AboutPage : ContentPageBase
	{
		public AboutPage() : base("")
		{
			// Builds the controls declared in the page's XAML.
			InitializeComponent();
			// On iOS, pads the page so content stays clear of the notch and status bar.
			On<Xamarin.Forms.PlatformConfiguration.iOS>().SetUseSafeArea(true);
		}
	}
}
