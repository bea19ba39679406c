/*
 * Client for the dealer endpoints that also keeps state for the app: the dealer list, the last
 * confirmed appointment, the CurrentDealer filled by GetCompleteDealerAsync, and a promo cache
 * keyed by dealer and vehicle. Requests are built from the injected configuration. The
 * dealer-detail and promo calls add the configured username and password, while the list, booking
 * and appointment calls add the serializer settings instead. Error handling differs by method. Two
 * calls map a "no existe" failure to a placeholder dealer marked IsDeprecated, some throw, some
 * return the whole ApiResponse, and the rest hand back Result without looking at IsSuccess.
 * Because the state lives on the instance, every caller that shares one instance sees the same
 * cached values.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ZalreRen.Library.Configuration;
using ZalreRen.Library.Contracts;
using ZalreRen.Library.Dtos;

namespace ZalreRen.Library.Services
{
    public class DealerService : IDealerService
    {
        private readonly IPrestigeConfiguration _prestigeConfiguration;

        private readonly IApiManagerService _apiManagerService;

        /// <summary>
        /// Set only by PostBookingConfirmAppointmentAsync, and only when the confirmation succeeds.
        /// </summary>
        public Appointment Appointment { get; set; }
        public DmsAppointment DmsAppointment { get; set; }
        /// <summary>
        /// Replaced by both GetDealersAsync and PopulateDealersAsync with whatever Result the
        /// dealer-list response holds.
        /// </summary>
        public List<Dealer> Dealers { get; set; }

        /// <summary>
        /// Starts as an empty object so GetCompleteDealerAsync can assign into it. That method
        /// replaces its properties but keeps the same instance, so references held elsewhere see
        /// the new values.
        /// </summary>
        public CompleteDealer CurrentDealer { get; set; } = new CompleteDealer();

        /// <summary>
        /// The key is the pair (dealerId, vehicleId). Tuple compares by value, so a newly built
        /// tuple with equal strings finds the stored entry. deviceId is not part of the key.
        /// </summary>
        public Dictionary<Tuple<string, string>, List<Promo>> Promos { get; set; } = new Dictionary<Tuple<string, string>, List<Promo>>();


        public DealerService(IPrestigeConfiguration prestigeConfiguration, IApiManagerService apiManagerService)
        {
            _prestigeConfiguration = prestigeConfiguration;
            _apiManagerService = apiManagerService;
        }

        /// <summary>
        /// On failure, the exception's full ToString text is searched for "no existe". A match
        /// returns a placeholder Dealer with IsDeprecated set. Any other failure falls through and
        /// returns whatever Result the response holds.
        /// </summary>
        public async Task<Dealer> GetDealerByIdAsync(string dealerId)
        {
            var httpRequest = new HttpRequest<Dealer>
            {
                RequestUsername = _prestigeConfiguration.ApiRequestUserName,
                RequestPassword = _prestigeConfiguration.ApiRequestPass,
                ApiDefaultMediaType = _prestigeConfiguration.ApiDefaultMediaType,
                ApiPlatformChannel = _prestigeConfiguration.ApiPlatformChannel,
                Url = string.Format(_prestigeConfiguration.PrestigeBaseUrl + _prestigeConfiguration.GetDealerEndpoint, dealerId),
            };

            var response = await _apiManagerService.GetAsync<Dealer>(httpRequest);
            if (!response.IsSuccess && response.Exception.ToString().Contains("no existe"))
            {
                return new Dealer() { IsDeprecated = true };
            }

            return response.Result;
        }
        /// <summary>
        /// Besides returning the complete dealer, a successful call copies its parts into
        /// CurrentDealer.
        /// </summary>
        public async Task<CompleteDealer> GetCompleteDealerAsync(string dealerId)
        {
            var httpRequest = new HttpRequest<CompleteDealer>
            {
                RequestUsername = _prestigeConfiguration.ApiRequestUserName,
                RequestPassword = _prestigeConfiguration.ApiRequestPass,
                ApiDefaultMediaType = _prestigeConfiguration.ApiDefaultMediaType,
                ApiPlatformChannel = _prestigeConfiguration.ApiPlatformChannel,
                Url = string.Format(_prestigeConfiguration.PrestigeBaseUrl + _prestigeConfiguration.GetCompleteDealerFormatEndpoint, dealerId),
            };

            var response = await _apiManagerService.GetAsync<CompleteDealer>(httpRequest);
            // As in GetDealerByIdAsync, "no existe" means the dealer no longer exists; other
            // failures are not checked here.
            if (!response.IsSuccess && response.Exception.ToString().Contains("no existe"))
            {
                // On this path CurrentDealer is left untouched and keeps the dealer from any
                // earlier call.
                return new CompleteDealer() { Dealer = new Dealer() { IsDeprecated = true } };
            }

            CurrentDealer.Dealer = response.Result.Dealer;
            CurrentDealer.CustomerManager = response.Result.CustomerManager;
            // Null lists become empty lists only in CurrentDealer. The object returned below still
            // carries the nulls the server sent.
            CurrentDealer.Publications = response.Result.Publications ?? new List<Publication>();
            CurrentDealer.Services = response.Result.Services ?? new List<CardService>();

            return response.Result;
        }

        /// <summary>
        /// Returns Result directly, whatever IsSuccess says.
        /// </summary>
        public async Task<CustomerManager> GetCustomerManagerByIdAsync(string dealerId)
        {
            var httpRequest = new HttpRequest<CustomerManager>
            {
                RequestUsername = _prestigeConfiguration.ApiRequestUserName,
                RequestPassword = _prestigeConfiguration.ApiRequestPass,
                ApiDefaultMediaType = _prestigeConfiguration.ApiDefaultMediaType,
                ApiPlatformChannel = _prestigeConfiguration.ApiPlatformChannel,
                Url = string.Format(_prestigeConfiguration.PrestigeBaseUrl + _prestigeConfiguration.GetDealerCustomerManagerEndpoint, dealerId),
            };

            var response = await _apiManagerService.GetAsync<CustomerManager>(httpRequest);

            return response.Result;
        }

        /// <summary>
        /// Like the customer-manager call, Result is returned without an IsSuccess check.
        /// </summary>
        public async Task<List<CardService>> GetCardServicesByIdAsync(string dealerId)
        {
            var httpRequest = new HttpRequest<List<CardService>>
            {
                RequestUsername = _prestigeConfiguration.ApiRequestUserName,
                RequestPassword = _prestigeConfiguration.ApiRequestPass,
                ApiDefaultMediaType = _prestigeConfiguration.ApiDefaultMediaType,
                ApiPlatformChannel = _prestigeConfiguration.ApiPlatformChannel,
                Url = string.Format(_prestigeConfiguration.PrestigeBaseUrl + _prestigeConfiguration.GetDealerServicesEndpoint, dealerId),
            };

            var response = await _apiManagerService.GetAsync<List<CardService>>(httpRequest);

            return response.Result;
        }

        /// <summary>
        /// Result is returned without an IsSuccess check, the same as for services.
        /// </summary>
        public async Task<List<Publication>> GetPublicationsByIdAsync(string dealerId)
        {
            var httpRequest = new HttpRequest<List<Publication>>
            {
                RequestUsername = _prestigeConfiguration.ApiRequestUserName,
                RequestPassword = _prestigeConfiguration.ApiRequestPass,
                ApiDefaultMediaType = _prestigeConfiguration.ApiDefaultMediaType,
                ApiPlatformChannel = _prestigeConfiguration.ApiPlatformChannel,
                Url = string.Format(_prestigeConfiguration.PrestigeBaseUrl + _prestigeConfiguration.GetDealerPublicationsEndpoint, dealerId),
            };

            var response = await _apiManagerService.GetAsync<List<Publication>>(httpRequest);

            return response.Result;
        }

        /// <summary>
        /// The cache is checked before any request is made. For example, a call with dealer "D1",
        /// device "A" and vehicle "V1" fetches the promos and stores them under (D1, V1). A later
        /// call with device "B" and the same dealer and vehicle returns that stored list with no
        /// request. The cache stores the list itself, so a change made to it is seen by later
        /// callers.
        /// </summary>
        public async Task<List<Promo>> GetPromosByIdAsync(string dealerId, string deviceId, string vehicleId)
        {
            if (Promos.TryGetValue(new Tuple<string, string>(dealerId, vehicleId), out var existingPromos))
            {
                return existingPromos;
            }

            var httpRequest = new HttpRequest<List<Promo>>
            {
                RequestUsername = _prestigeConfiguration.ApiRequestUserName,
                RequestPassword = _prestigeConfiguration.ApiRequestPass,
                ApiDefaultMediaType = _prestigeConfiguration.ApiDefaultMediaType,
                ApiPlatformChannel = _prestigeConfiguration.ApiPlatformChannel,
                Url = string.Format(_prestigeConfiguration.PrestigeBaseUrl + _prestigeConfiguration.GetDealerPromosEndpoint,dealerId, deviceId, vehicleId),
            };

            var response = await _apiManagerService.GetAsync<List<Promo>>(httpRequest);

            // A failure throws before anything is stored, so the next call for the same pair makes
            // the request again.
            if (!response.IsSuccess)
            {
                throw response.Exception;
            }

            // Stored by key, so two overlapping calls for the same pair both keep the list.
            Promos[new Tuple<string, string>(dealerId, vehicleId)] = response.Result;

            return response.Result;
        }

        /// <summary>
        /// Sends the same request as PopulateDealersAsync, stores the result in Dealers, and also
        /// returns it.
        /// </summary>
        public async Task<List<Dealer>> GetDealersAsync()
        {
            var httpRequest = new HttpRequest<List<Dealer>>
            {
                ApiDefaultMediaType = _prestigeConfiguration.ApiDefaultMediaType,
                ApiPlatformChannel = _prestigeConfiguration.ApiPlatformChannel,
                JsonSerializerSettings = _prestigeConfiguration.DefaultJsonSerializerSettings,
                Url = _prestigeConfiguration.PrestigeBaseUrl + _prestigeConfiguration.GetDealersEndpoint,
            };

            var response = await _apiManagerService.GetAsync<List<Dealer>>(httpRequest);

            Dealers = response.Result;

            return response.Result;
        }

        /// <summary>
        /// Only refreshes Dealers; callers read the list from that property afterwards.
        /// </summary>
        public async Task PopulateDealersAsync()
        {
            var httpRequest = new HttpRequest<List<Dealer>>
            {
                ApiDefaultMediaType = _prestigeConfiguration.ApiDefaultMediaType,
                ApiPlatformChannel = _prestigeConfiguration.ApiPlatformChannel,
                JsonSerializerSettings = _prestigeConfiguration.DefaultJsonSerializerSettings,
                Url = _prestigeConfiguration.PrestigeBaseUrl + _prestigeConfiguration.GetDealersEndpoint,
            };

            var response = await _apiManagerService.GetAsync<List<Dealer>>(httpRequest);

            Dealers = response.Result;
        }

        /// <summary>
        /// A slash is appended after the booking endpoint, and the booking goes as the JSON body.
        /// Result is returned without an IsSuccess check.
        /// </summary>
        public async Task<DealerBook> PostBookingAsync(BookingRequest booking)
        {
            var httpRequest = new HttpRequest<BookingRequest>
            {
                ApiDefaultMediaType = _prestigeConfiguration.ApiDefaultMediaType,
                ApiPlatformChannel = _prestigeConfiguration.ApiPlatformChannel,
                JsonSerializerSettings = _prestigeConfiguration.DefaultJsonSerializerSettings,
                Data = booking,
                Url = $"{_prestigeConfiguration.PrestigeBaseUrl + _prestigeConfiguration.PostBookingEndpoint}/"
            };

            var response = await _apiManagerService.PostAsync<BookingRequest, DealerBook>(httpRequest);

            return response.Result;
        }

        /// <summary>
        /// The email fills the template's placeholder and the appointment goes as the body. The
        /// server's DealerBook reply is returned as is.
        /// </summary>
        public async Task<DealerBook> PostBookingCancelAppointmentAsync(Appointment appointment, string email)
        {
            var httpRequest = new HttpRequest<Appointment>
            {
                ApiDefaultMediaType = _prestigeConfiguration.ApiDefaultMediaType,
                ApiPlatformChannel = _prestigeConfiguration.ApiPlatformChannel,
                JsonSerializerSettings = _prestigeConfiguration.DefaultJsonSerializerSettings,
                Data = appointment,
                Url = string.Format(_prestigeConfiguration.PrestigeBaseUrl + _prestigeConfiguration.PostBookingCancelAppointmentEndpoint, email),
            };

            var response = await _apiManagerService.PostAsync<Appointment, DealerBook>(httpRequest);

            return response.Result;
        }

        /// <summary>
        /// The confirmed appointment is cached in Appointment only on success. On failure the
        /// property keeps its earlier value while Result is still returned.
        /// </summary>
        public async Task<Appointment> PostBookingConfirmAppointmentAsync(Appointment appointment, string email)
        {
            var httpRequest = new HttpRequest<Appointment>
            {
                ApiDefaultMediaType = _prestigeConfiguration.ApiDefaultMediaType,
                ApiPlatformChannel = _prestigeConfiguration.ApiPlatformChannel,
                JsonSerializerSettings = _prestigeConfiguration.DefaultJsonSerializerSettings,
                Data = appointment,
                Url = string.Format(_prestigeConfiguration.PrestigeBaseUrl + _prestigeConfiguration.PostBookingConfirmAppointmentEndpoint, email),
            };

            var response = await _apiManagerService.PostAsync<Appointment, Appointment>(httpRequest);

            if (response.IsSuccess)
            {
                Appointment = response.Result;
            }

            return response.Result;
        }

        /// <summary>
        /// Posts the favorite as the body and returns the whole ApiResponse with the updated
        /// customer, so the caller checks IsSuccess.
        /// </summary>
        public async Task<ApiResponse<Customer>> PutFavoriteDealer(CustomerFavoriteDealer favorite)
        {
            var httpRequest = new HttpRequest<CustomerFavoriteDealer>
            {
                ApiDefaultMediaType = _prestigeConfiguration.ApiDefaultMediaType,
                ApiPlatformChannel = _prestigeConfiguration.ApiPlatformChannel,
                JsonSerializerSettings = _prestigeConfiguration.DefaultJsonSerializerSettings,
                Data = favorite,
                Url = _prestigeConfiguration.PrestigeBaseUrl + _prestigeConfiguration.PostCustomerProfileFavoriteDealerEndpoint,
            };

            return await _apiManagerService.PostAsync<CustomerFavoriteDealer, Customer>(httpRequest);
        }

        /// <summary>
        /// Unlike the other list calls here, a failure throws the exception carried by the
        /// response.
        /// </summary>
        public async Task<List<AppointmentOperation>> GetOperationsAvailableAsync()
        {
            var httpRequest = new HttpRequest<List<AppointmentOperation>>
            {
                ApiDefaultMediaType = _prestigeConfiguration.ApiDefaultMediaType,
                ApiPlatformChannel = _prestigeConfiguration.ApiPlatformChannel,
                JsonSerializerSettings = _prestigeConfiguration.DefaultJsonSerializerSettings,
                Url = _prestigeConfiguration.PrestigeBaseUrl + _prestigeConfiguration.GetAvailableDealerBookingOperations,
            };

            var response = await _apiManagerService.GetAsync<List<AppointmentOperation>>(httpRequest);

            if (response.IsSuccess)
            {
                return response.Result;
            }

            throw response.Exception;
        }

        /// <summary>
        /// The username fills placeholder {0}, and the raw ApiResponse goes back to the caller
        /// unchecked.
        /// </summary>
        public async Task<ApiResponse<List<AppointmentResponse>>> GetAppointmentAsync(string username)
        {
            var httpRequest = new HttpRequest<List<AppointmentResponse>>
            {
                ApiDefaultMediaType = _prestigeConfiguration.ApiDefaultMediaType,
                ApiPlatformChannel = _prestigeConfiguration.ApiPlatformChannel,
                JsonSerializerSettings = _prestigeConfiguration.DefaultJsonSerializerSettings,
                Url = string.Format(_prestigeConfiguration.PrestigeBaseUrl + _prestigeConfiguration.GetBookingAppointment, username)
            };

            return await _apiManagerService.GetAsync<List<AppointmentResponse>>(httpRequest);
        }
    }
}
