/*
 * Loads the signed-in customer's notifications when the view model is built and maps them into an
 * observable collection for binding. The constructor starts GetAllNotifications without awaiting
 * it, so the collection fills after construction returns. Failures are caught inside that method.
 * MapNotificationDetail appends to the existing NotificationDetail and returns that same instance,
 * so assigning its result back keeps the bound reference unchanged.
 */
using ZalreRen.Library.Contracts;
using ZalreRen.Library.Dtos;
using ZalreRen.Library.Logging;
using ZalreRen.Library.Utils;
using ZalreRen.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Xamarin.Forms;

namespace ZalreRen.ViewModels
{
    public class NotificationsViewModel : BaseViewModel
    {

        private readonly ICustomerService _customerService;
        private readonly IAuthenticationService _authenticationService;

        public ObservableCollection<NotificationDetailModel> NotificationDetail { get; set; }

        public NotificationsViewModel(ICustomerService customerService, IAuthenticationService authenticationService)
        {

            _customerService = customerService;
            _authenticationService = authenticationService;
            NotificationDetail = new ObservableCollection<NotificationDetailModel>();
            // Because the method is async void, it is fire-and-forget: the constructor returns
            // before the service call finishes.
            GetAllNotifications();
        }

        public async void GetAllNotifications()
        {


            try
            {

                // If Account is null, the resulting exception is caught below and shows the same
                // alert as an empty result.
                CollectionsNotification notifications = await _customerService.GetCustomerNotificationsAsync(_authenticationService.Account.CustomerId);

                if (notifications.Collection != null)
                {
                    // Items are added to the collection the view is already bound to, and that
                    // same instance is assigned back.
                    NotificationDetail = MapNotificationDetail(notifications.Collection);
                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert("Atención", "No tienes notificaciones.", "Ok");
                }

            }
            catch (Exception e)
            {

                // Every failure is logged and then reported to the user with the same "no
                // notifications" text as a null collection.
                Log.Error(GetType().Name, $"Error getting all notifications.", e);
                Console.WriteLine(e);
                await Application.Current.MainPage.DisplayAlert("Atención", "No tienes notificaciones.", "Ok");

            }



        }

        public ObservableCollection<NotificationDetailModel> MapNotificationDetail(List<Notification> notificationsDetail)
        {

            NotificationDetailModel detail = null;

            // Entries are appended rather than replacing the current ones, so each call adds every
            // input item again. Read and Sent are converted from Unix time values by
            // DateTimeUtils.
            for (int i = 0; i < notificationsDetail.Count; i++)
            {
                detail = new NotificationDetailModel
                {
                    Id = notificationsDetail[i].Id,
                    Title = notificationsDetail[i].Title,
                    Body = notificationsDetail[i].Body,
                    Read = DateTimeUtils.FromUnixTime(notificationsDetail[i].Read),
                    Sent = DateTimeUtils.FromUnixTime(notificationsDetail[i].Sent)
                };

                NotificationDetail.Add(detail);
            }


            return NotificationDetail;
        }


        /// <summary>
        /// Goes back without any confirmation, unlike the new-vehicle screen.
        /// </summary>
        public ICommand PreviousCommand => new Command(async () =>
        {
            await Xamarin.Forms.Application.Current.MainPage.Navigation.PopAsync();
        });


    }
}
