/*
 * A publication (news item) that works as its own view model. It supplies commands to open its
 * detail page, to contact its dealer and to go back. MoreInformationCommand first looks for an
 * existing chat with the publication's dealer through the shared ChatRoomViewModel, and it falls
 * back to offering a phone call. CallPhone normalises the number and opens it with the tel:
 * scheme.
 */
using System;
using System.Windows.Input;
using ZalreRen.Library.Logging;
using ZalreRen.Models;
using ZalreRen.Views;
using CommonServiceLocator;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ZalreRen.ViewModels
{
    public class NewsViewModel: PublicationModel
    {
        public NewsViewModel()
        {
            
        }

        public ICommand OpenNewsCommand => new Command(async () =>
        {
            await Application.Current.MainPage.Navigation.PushAsync(new NewsDetailPage(this));
        });

        public ICommand MoreInformationCommand => new Command(async () =>
        {
            // Uses the ChatRoomViewModel from the service locator and reads the ChatUsers list it
            // already has.
            var chatRoomViewModel = ServiceLocator.Current.GetInstance<ChatRoomViewModel>();

            bool chatFound = false;

            // The first chat with the same dealer opens its page.
            foreach (var chat in chatRoomViewModel.ChatUsers)
            {
                if (chat.DealerId == this.DealerId)
                {
                    chatFound = true;
                    await Application.Current.MainPage.Navigation.PushAsync(new ChatPage(chat, "Me interesaría tener más información de: "+Title));
                    break;
                }
            };

            // The phone call is offered only when no chat with this dealer exists. The number
            // comes from the publication's PhoneDealer.
            if (!chatFound)
            {
                bool respuesta = await Application.Current.MainPage.DisplayAlert("Atención", "¿Deseas llamar a este Servicio Oficial Valvivia?", "Sí", "No");

                if (respuesta)
                {
                    CallPhone(PhoneDealer);
                }
            }
        });

        /// <summary>
        /// Numbers longer than nine characters lose spaces and keep their last nine digits, e.g.
        /// "+34 912 345 678" becomes "912345678"; shorter ones keep their spaces.
        /// </summary>
        public void CallPhone(string Phone)
        {
            if (!string.IsNullOrEmpty(Phone))
            {
                string phone = Phone;

                // Math.Max handles numbers that shrink below nine characters once spaces are
                // removed. For example, "91 234 567" (10 characters) becomes "91234567", and the
                // start index Max(0, -1) = 0 keeps all eight digits.
                if (phone.Length > 9)
                {
                    phone = phone.Replace(" ", "");
                    phone = phone.Substring(Math.Max(0, phone.Length - 9));
                }

                // An invalid number can make the Uri constructor or OpenUri throw. The error is
                // logged and swallowed, so the command carries on without a call.
                try
                {
                    Device.OpenUri(new Uri(String.Format("tel:{0}", phone)));
                }
                catch (Exception ex)
                {
                    Log.Error(GetType().Name, "Error opening phone.", ex);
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
