/*
 * Sets up a poll waiting page in one of two modes chosen by the constructor flag, an edit mode or
 * a step-by-step mode, switching the main label's action text, its command name and the visibility
 * of the four indicators together.
 */
using ZalreRen.Components;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace ZalreRen.Views.Polls
{
    public partial class WaitingPollPage : ContentPage
    {
        public WaitingPollPage(bool editPoll)
        {
            InitializeComponent();
            // Keeps the page content inside the iOS safe area.
            On<Xamarin.Forms.PlatformConfiguration.iOS>().SetUseSafeArea(true);

            // Both branches set the same properties, so the mode is fully decided here.
            if(editPoll)
            {
                MainLabel.ActionText = "Aceptar";
                Indicator1.IsVisible = false;
                Indicator2.IsVisible = false;
                Indicator3.IsVisible = false;
                Indicator4.IsVisible = false;

                // The command is given by name as a string, not as an object.
                MainLabel.Command = "WaitingDoEditCommand";
            }
            else
            {
                MainLabel.ActionText = "Siguiente";
                Indicator1.IsVisible = true;
                Indicator2.IsVisible = true;
                Indicator3.IsVisible = true;
                Indicator4.IsVisible = true;

                MainLabel.Command = "NextPollPreferPageCommand";
            }
        }
    }
}
