/*
 * Adds UI commands to a card service model: opening its detail page, asking for more information,
 * dialling the dealer and going back. The more-information command reads the shared
 * ChatRoomViewModel from the service locator and opens a chat, with a prefilled message, for each
 * listed chat whose DealerId matches this card's. When no chat matches, it offers a phone call
 * through CallPhone instead. Each command property builds a new Command every time it is read.
 */
using ZalreRen.Library.Dtos;
using ZalreRen.Models;
using ZalreRen.Views;
using Plugin.DeviceInfo;
using System;
using System.Dynamic;
using System.Windows.Input;
using Xamarin.Forms;
using Device = Xamarin.Forms.Device;

namespace ZalreRen.ViewModels
{
    public class CardServiceViewModel : CardServiceModel
    {
        public CardServiceViewModel()
        { }

        public ICommand OpenCardServiceCommand
        {
            get
            {
                // The detail page receives this view model itself, so the page's bindings see the
                // same card data.
                return new Command(async () =>
                {
                    await Application.Current.MainPage.Navigation.PushAsync(new CardServiceDetailPage(this));
                });
            }
        }

        public ICommand MoreInformationCommand
        {
            get
            {
                return new Command(async () =>
                {
                    // Uses whatever ChatUsers the shared chat room view model last loaded. An
                    // empty list goes straight to the phone-call fallback.
                    var chatRoomViewModel = CommonServiceLocator.ServiceLocator.Current.GetInstance<ChatRoomViewModel>();
                    var chatFound = false;

                    // The loop does not stop at the first match, so every matching chat pushes its
                    // own ChatPage.
                    foreach (var chat in chatRoomViewModel.ChatUsers)
                    {
                        if (chat.DealerId == DealerId)
                        {
                            chatFound = true;
                            await Application.Current.MainPage.Navigation.PushAsync(new ChatPage(chat, "Me interesaría tener más información de: " + Name));
                        }
                    }

                    // The confirmation is asked only when no listed chat matched. Declining it
                    // does nothing further.
                    if (!chatFound)
                    {
                        if (await Application.Current.MainPage.DisplayAlert("Atención", "¿Deseas llamar a este Servicio Oficial Valvivia?", "Sí", "No"))
                        {
                            CallPhone(PhoneDealer);
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Null or empty numbers do nothing. Numbers longer than nine characters lose their spaces
        /// and keep their last nine, e.g. "+34 912 345 678" becomes "912345678".
        /// </summary>
        public void CallPhone(string Phone)
        {
            if (!string.IsNullOrEmpty(Phone))
            {
                var phoneDial = Phone;
                if (phoneDial.Length > 9)
                {
                    phoneDial = phoneDial.Replace(" ", "");
                    phoneDial = phoneDial.Substring(Math.Max(0, phoneDial.Length - 9));
                }
                // A malformed number or a failing dial is logged and written to the console, not
                // rethrown, so the command never faults here.
                try
                {
                    Device.OpenUri(new Uri(string.Format("tel:{0}", phoneDial)));
                }
                catch (Exception ex)
                {
                    ZalreRen.Library.Logging.Log.Error(GetType().Name, "Error on call phone.", ex, false);
                    Console.WriteLine(ex);
                }
            }
        }

        public ICommand PreviousCommand => new Command(async () =>
        {
            await Application.Current.MainPage.Navigation.PopAsync();
        });
    }
}
