/*
 * Sets up a poll page whose header action text, command name and four step indicators follow one
 * constructor flag: edit mode or step-by-step mode.
 */
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace ZalreRen.Views.Polls
{
    public partial class ChannelPollPage : ContentPage
    {
        public ChannelPollPage(bool editPoll)
        {
            InitializeComponent();

            // Keeps content inside the iOS safe area; other platforms ignore it.
            this.On<Xamarin.Forms.PlatformConfiguration.iOS>().SetUseSafeArea(true);
            if (editPoll)
            {
                // Edit mode hides all four indicators and sets the command name to the edit one
                // instead of the next-page one.
                MainLabel.ActionText = "Aceptar";
                this.Indicator1.IsVisible = false;
                this.Indicator2.IsVisible = false;
                this.Indicator3.IsVisible = false;
                this.Indicator4.IsVisible = false;
            MainLabel.Command = "ChannelDoEditCommand";

            }
        else
            {
                // The indicators are shown explicitly, so this mode does not rely on their XAML
                // defaults.
                MainLabel.ActionText = "Siguiente";
                this.Indicator1.IsVisible = true;
                this.Indicator2.IsVisible = true;
                this.Indicator3.IsVisible = true;
                this.Indicator4.IsVisible = true;
                MainLabel.Command = "NextPollDrinkPageCommand";
            }
        }
    }
}
