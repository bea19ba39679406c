/*
 * Sets up a poll page whose action label, command name and four indicators depend on whether an
 * existing answer is being edited or the poll is being filled in as a step.
 */
using Xamarin.Forms.Xaml;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Autofac;

namespace ZalreRen.Views.Polls
{
	public partial class FavoriteDrinkPollPage : ContentPage
	{
		public FavoriteDrinkPollPage (bool editPoll)
		{
			InitializeComponent ();
			// On iOS, lays the content out inside the safe-area insets.
			On<Xamarin.Forms.PlatformConfiguration.iOS>().SetUseSafeArea(true);
			if (editPoll) 
			{
				MainLabel.ActionText = "Aceptar";
				Indicator1.IsVisible = false;
				Indicator2.IsVisible = false;
				Indicator3.IsVisible = false;
				Indicator4.IsVisible = false;
				// The command is given by name as a string rather than bound to an object.
				MainLabel.Command = "FavoriteDrinkDoEditCommand";	

			} 
			else 
			{
				MainLabel.ActionText = "Siguiente";
				Indicator1.IsVisible = true;
				Indicator2.IsVisible = true;
				Indicator3.IsVisible = true;
				Indicator4.IsVisible = true;
				// Without editing, the page points to the next poll instead.
				MainLabel.Command = "NextPollFamilyCommand";	
			}
		}
	}
}
