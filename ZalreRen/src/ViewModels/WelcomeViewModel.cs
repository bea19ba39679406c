/*
 * Drives the welcome carousel: three fixed slides, a Position that keeps the background colour
 * matched to the visible slide, and a skip command whose effect depends on WelcomeState.
 */
using ZalreRen.Models;
using ZalreRen.Resources;
using ZalreRen.Views;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ZalreRen.ViewModels
{
    public class WelcomeViewModel : BaseViewModel
    {
        public WelcomeViewModel()
        {
            // Slide order sets the valid Position range of 0 to 2; any other Position makes
            // CarouselBackgroundColor throw.
            WelcomeCollection = new ObservableCollection<WelcomeModel>()
            {
                new WelcomeModel(){ Title = "Solicita cita", Subtitle = "Pide cita en tu Servicio Oficial favorito cuando quieras.", Image = ImageStore.CitaPrevia, BackgroundColor = Color.FromHex("#B91134") },
                new WelcomeModel(){ Title = "Localiza tu Valvivia", Subtitle = "Guarda tu posición y encuentra tu Valvivia fácilmente.", Image = ImageStore.LocateYourValvivia, BackgroundColor = Color.Gray },
                new WelcomeModel(){ Title = "Recibe atención personalizada", Subtitle = "Con el nuevo chat atendemos todas tus consultas.", Image = ImageStore.PersonalAttention, BackgroundColor = Color.Black }
        };
        }

        public ObservableCollection<WelcomeModel> WelcomeCollection { get; set; }
        /// <summary>
        /// Only 0 and 1 are handled by SkipWelcomeCommand; any other value makes it do nothing.
        /// </summary>
        public int WelcomeState { get; set; }

        int _position;
        public int Position
        {
            get { return _position; }
            set
            {
                _position = value;
                OnPropertyChanged("Position");
                // Raised here because CarouselBackgroundColor is computed from Position and has no
                // setter of its own.
                OnPropertyChanged(nameof(CarouselBackgroundColor));
            }
        }

        /// <summary>
        /// The colour of the slide at Position.
        /// </summary>
        public Color CarouselBackgroundColor => WelcomeCollection[Position].BackgroundColor;

        public ICommand SkipWelcomeCommand
        {
            get
            {
                return new Command(async () =>
                {
                    if(WelcomeState == 0)
                    {
                        // The flag is stored before the root page is replaced with a new
                        // navigation stack at LoginPage.
                        Preferences.Set("OnBoardSeen", true);
                        Application.Current.MainPage = new NavigationPage(new LoginPage());
                    }else if (WelcomeState == 1)
                    {
                        // Assumes this page was pushed onto an existing navigation stack.
                        await Application.Current.MainPage.Navigation.PopAsync();
                    }
                });
            }
        }
    }
}
