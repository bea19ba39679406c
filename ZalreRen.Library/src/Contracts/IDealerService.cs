/*
 * Dealer contract that keeps settable state (the current Appointment and DmsAppointment, the
 * Dealers list, CurrentDealer and a Promos map) beside async calls that read dealer details by
 * dealer id and confirm, cancel or fetch appointments.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using ZalreRen.Library.Dtos;

namespace ZalreRen.Library.Contracts
{
    public interface IDealerService
    {
        Appointment Appointment { get; set; }

        DmsAppointment DmsAppointment { get; set; }

        List<Dealer> Dealers { get; set; }

        CompleteDealer CurrentDealer { get; set; }

        /// <summary>
        /// Keyed by a Tuple of two strings. Tuple equality compares both items by value, so a newly
        /// built tuple with the same two strings finds an existing entry.
        /// </summary>
        Dictionary<Tuple<string, string>, List<Promo>> Promos { get; set; }

        Task<Dealer> GetDealerByIdAsync(string dealerId);

        Task<CompleteDealer> GetCompleteDealerAsync(string dealerId);

        Task<CustomerManager> GetCustomerManagerByIdAsync(string dealerId);

        Task<List<CardService>> GetCardServicesByIdAsync(string dealerId);

        Task<List<Publication>> GetPublicationsByIdAsync(string dealerId);

        Task<List<Promo>> GetPromosByIdAsync(string dealerId, string deviceId, string vehicleId);

        Task<List<Dealer>> GetDealersAsync();

        Task PopulateDealersAsync();

        Task<List<AppointmentOperation>> GetOperationsAvailableAsync();

        /// <summary>
        /// Confirm returns an Appointment while cancel returns a DealerBook, and both take an email
        /// with the appointment.
        /// </summary>
        Task<Appointment> PostBookingConfirmAppointmentAsync(Appointment appointment, string email);
        
        Task<DealerBook> PostBookingCancelAppointmentAsync(Appointment appointment, string email);

        Task<ApiResponse<Customer>> PutFavoriteDealer(CustomerFavoriteDealer favorite);

        Task<ApiResponse<List<AppointmentResponse>>> GetAppointmentAsync(string username);
    }
}
