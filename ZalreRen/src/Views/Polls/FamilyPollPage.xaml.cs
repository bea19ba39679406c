/*
 * Sets up one poll page for two modes picked by the constructor flag, editing or filling in the
 * whole poll. The flag sets the header's action text, whether the four indicators show, and the
 * command name the header uses.
 */
namespace ZalreRen.Views.Polls
{
    #region using
    using Xamarin.Forms;
    using Xamarin.Forms.PlatformConfiguration;
    using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
    #endregion

    public partial class FamilyPollPage : ContentPage
    {
        public FamilyPollPage(bool editPoll)
        {
            InitializeComponent();
            // Keeps the page content inside the iOS safe area so screen edges and notches do not
            // cover it.
            On<Xamarin.Forms.PlatformConfiguration.iOS>().SetUseSafeArea(true);

            if(editPoll)
            {
                MainLabel.ActionText = "Aceptar";
                Indicator1.IsVisible = false;
                Indicator2.IsVisible = false;
                Indicator3.IsVisible = false;
                Indicator4.IsVisible = false;
                MainLabel.Command = "FamilyDoEditCommand";
            }
            else
            {
                MainLabel.ActionText = "Guardar";
                Indicator1.IsVisible = true;
                Indicator2.IsVisible = true;
                Indicator3.IsVisible = true;
                Indicator4.IsVisible = true;
                MainLabel.Command = "SaveAllPollCommand";
            }
        }
    }
}
