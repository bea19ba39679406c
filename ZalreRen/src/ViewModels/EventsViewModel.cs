/*
 * Adds event commands to PublicationModel: opening a detail page, contacting the event's dealer,
 * and going back. The contact command looks for a chat user whose DealerId matches and opens a
 * ChatPage whose prefilled message quotes Title. Only when no chat user matches does it ask the
 * user and, on Yes, dial PhoneDealer through CallPhone.
 */
using System;
using System.Linq;
using System.Windows.Input;
using ZalreRen.Library.Logging;
using ZalreRen.Models;
using ZalreRen.Views;
using CommonServiceLocator;
using Xamarin.Forms;

namespace ZalreRen.ViewModels
{
    public class EventsViewModel : PublicationModel
    {
        public EventsViewModel()
        {
        }

        public ICommand OpenEventsCommand
        {
            get
            {
                // Each read of the property builds a new Command; the detail page is handed this
                // same view model instance.
                return new Command(async () =>
                {
                    await Application.Current.MainPage.Navigation.PushAsync(new EventsDetailPage(this));
                });
            }
        }

        public ICommand MoreInformationCommand
        {
            get
            {
                return new Command(async () =>
                {
                    // The chat list comes from the shared service locator, so the match depends on
                    // the users that view model holds right now.
                    var chatRoomViewModel = ServiceLocator.Current.GetInstance<ChatRoomViewModel>();
                    bool chatFound = false;
                    // The first chat user with this DealerId opens its ChatPage.
                    foreach (var chatUser in chatRoomViewModel.ChatUsers)
                    {
                        if (chatUser.DealerId == DealerId)
                        {
                            chatFound = true;
                            await Application.Current.MainPage.Navigation.PushAsync(
                                 new ChatPage(chatUser, "Me interesaría tener más información de: " + Title));
                            break;
                        }
                    }

                    // No match, including an empty ChatUsers list, falls back to a phone call, but
                    // only after the user confirms.
                    if (!chatFound)
                    {
                        if (await Application.Current.MainPage.DisplayAlert("Atención",
                            "¿Deseas llamar a este Servicio Oficial Valvivia?", "Sí", "No"))
                        {
                            CallPhone(PhoneDealer);
                        }
                    }
                });
            }

        }

        public void CallPhone(string Phone)
        {
            if (!string.IsNullOrEmpty(Phone))
            {
                string phoneNumber = Phone;
                // Numbers of up to 9 characters are dialled unchanged; longer ones lose their
                // spaces and are cut to 9 characters, e.g. "600 123 456 7" becomes "600123456".
                if (phoneNumber.Length > 9)
                {
                    phoneNumber = phoneNumber.Replace(" ", "");
                    phoneNumber = phoneNumber.Substring(0, Math.Min(9, phoneNumber.Length));
                }

                // A failure to open the tel: URI is caught and passed to Log.Error instead of
                // leaving the command.
                try
                {
                    Device.OpenUri(new Uri(string.Format("tel:{0}", phoneNumber)));
                }
                catch (Exception ex)
                {
                    Log.Error(GetType().Name, "Error opening phone.", ex, false);
                }
            }
        }

        public ICommand PreviousCommand
        {
            get
            {
                return new Command(async () =>
                {
                    // Pops whichever page is on top of the main page's navigation stack.
                    await Application.Current.MainPage.Navigation.PopAsync();
                });
            }
        }
    }
}
