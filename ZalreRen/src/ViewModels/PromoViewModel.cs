/*
 * Turns a promotion model into a bindable item whose commands record an analytics event and then
 * open the promotion detail, open a chat with the promotion's dealer, or offer a phone call when
 * no such chat exists. Title, DealerId and PhoneDealer come from the inherited model, and the chat
 * list comes from the ChatRoomViewModel resolved through the service locator.
 */
using ZalreRen.DI;
using ZalreRen.Library.Dtos;
using ZalreRen.Models;
using ZalreRen.Views;
using CommonServiceLocator;
using System.Windows.Input;
using Xamarin.Forms;

namespace ZalreRen.ViewModels
{
    /// <summary>
    /// Derives from PromoModel, so the promotion data and its commands sit on the same object that
    /// PromoDetailPage receives.
    /// </summary>
    public class PromoViewModel : PromoModel
    {
        public PromoViewModel()
        {
        }

        public ICommand OpenPromotionCommand
        {
            get => new Command(
                async () =>
                {
                    TraceAnalyticsEventLog(new AnalyticsEventLog { ViewName = Title, EventName = nameof(OpenPromotionCommand), EventData = DealerId });
                    await Application.Current.MainPage.Navigation.PushAsync(new PromoDetailPage(this));
                });
        }

        /// <summary>
        /// The chat page opens with a prefilled message naming the promotion title; the call prompt
        /// appears only when no chat matches DealerId.
        /// </summary>
        public ICommand MoreInformationCommand
        {
            get => new Command(
                async () =>
                {
                    TraceAnalyticsEventLog(new AnalyticsEventLog { ViewName = Title, EventName = nameof(MoreInformationCommand), EventData = DealerId });

                    ChatRoomViewModel chatRoomViewModel = ServiceLocator.Current.GetInstance<ChatRoomViewModel>();

                    bool chatFound = false;
                    // The first chat with this dealer opens its page.
                    foreach (ChatViewModel chat in chatRoomViewModel.ChatUsers)
                    {
                        if (chat.DealerId == DealerId)
                        {
                            chatFound = true;
                            await Application.Current.MainPage.Navigation.PushAsync(new ChatPage(chat, "Me interesaría tener más información de: " + Title));
                            break;
                        }
                    }

                    // Por si no estoy chateando con el concesionario que me muestra la promo, permito llamar por teléfono
                    if (!chatFound)
                    {
                        if (await Application.Current.MainPage.DisplayAlert("Atención", "¿Deseas llamar a este Servicio Oficial Valvivia?", "Sí", "No"))
                        {
                            CallPhone(PhoneDealer);
                        }
                    }
                });
        }

        /// <summary>
        /// Does nothing for a null or empty number; numbers of 9 characters or fewer are dialled
        /// unchanged, spaces included.
        /// </summary>
        public void CallPhone(string Phone)
        {
            if (!string.IsNullOrEmpty(Phone))
            {
                string callPhone = Phone;
                // Numbers longer than 9 characters lose their spaces and keep only the last 9
                // characters, for example "912 345 678" becomes "912345678"; a country prefix is
                // cut off.
                if (callPhone.Length > 9)
                {
                    callPhone = callPhone.Replace(" ", "");
                    callPhone = callPhone.Substring(System.Math.Max(0, callPhone.Length - 9));
                }

                // The analytics event is recorded before dialling, and a failure building or
                // opening the tel URI is logged and printed, not rethrown.
                try
                {
                    TraceAnalyticsEventLog(new AnalyticsEventLog { ViewName = Title, EventName = nameof(MoreInformationCommand) + "_Via_Call", EventData = DealerId });
                    Xamarin.Forms.Device.OpenUri(new System.Uri(string.Format("tel:{0}", callPhone)));
                }
                catch (System.Exception ex)
                {
                    Library.Logging.Log.Error(GetType().Name, "Error opening phone", ex);
                    System.Console.WriteLine(ex);
                }
            }
        }

        public ICommand PreviousCommand
        {
            get => new Command(
                async () =>
                {
                    await Application.Current.MainPage.Navigation.PopAsync();
                });
        }
    }
}
