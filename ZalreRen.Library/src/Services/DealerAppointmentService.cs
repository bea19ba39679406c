/*
 * Wraps the appointment and availability endpoints of the remote API. Each method fills an
 * HttpRequest with the media type, platform channel and serializer settings from the injected
 * configuration, and builds the URL by appending an endpoint template to the base URL and
 * formatting the call's arguments into it. It then hands the request to the API manager. Most
 * methods unwrap the ApiResponse, returning Result on success and throwing the carried exception
 * otherwise; DeleteDmsAppointment and GetDmsAppointment return the ApiResponse itself and leave
 * failure handling to the caller. The class holds no state beyond the two injected services, so
 * calls need no particular order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using ZalreRen.Library.Configuration;
using ZalreRen.Library.Contracts;
using ZalreRen.Library.Dtos;
using ZalreRen.Library.Internal;
using ZalreRen.Library.Utils;

namespace ZalreRen.Library.Services
{
    public class DealerAppointmentService : IDealerAppointmentService
    {
        /// <summary>
        /// Supplies the base URL, the endpoint templates and the header and serializer settings
        /// that every request here is built from.
        /// </summary>
        private readonly IPrestigeConfiguration _prestigeConfiguration;

        /// <summary>
        /// Performs the HTTP calls and reports each outcome as an ApiResponse with IsSuccess,
        /// Result and Exception.
        /// </summary>
        private readonly IApiManagerService _apiManagerService;

        public DealerAppointmentService(IPrestigeConfiguration prestigeConfiguration, IApiManagerService apiManagerService)
        {
            _prestigeConfiguration = prestigeConfiguration;
            _apiManagerService = apiManagerService;
        }

        /// <summary>
        /// The template's placeholders {0}, {1} and {2} take DealerId, StartDate and EndDate in
        /// that order. The service answers with a list of Unix timestamps as longs, which are
        /// converted here.
        /// </summary>
        public async Task<List<DateTime>> GetDealerAvailabilitiesBookingModeAsync(AvailabilityRequest availabilityRequest)
        {
            var httpRequest = new HttpRequest<List<long>>
            {
                ApiDefaultMediaType = _prestigeConfiguration.ApiDefaultMediaType,
                ApiPlatformChannel = _prestigeConfiguration.ApiPlatformChannel,
                JsonSerializerSettings = _prestigeConfiguration.DefaultJsonSerializerSettings,
                Url = string.Format(_prestigeConfiguration.PrestigeBaseUrl + _prestigeConfiguration.GetBookingAvailability, availabilityRequest.DealerId, availabilityRequest.StartDate, availabilityRequest.EndDate),
            };

            var response = await _apiManagerService.GetAsync<List<long>>(httpRequest);

            if (response.IsSuccess)
            {
                // Select keeps the server's order and count: three timestamps give three DateTime
                // values in the same order, and an empty list gives an empty list.
                return response.Result
                    .Select(DateTimeUtils.FromUnixTime)
                    .ToList();
            }

            throw response.Exception;
        }
        /// <summary>
        /// Uses the same three placeholders as the booking-mode call, but a different template. The
        /// deserialized list is returned unchanged.
        /// </summary>
        public async Task<List<DmsDealerAvailability>> GetDealerBetweenDatesAvailabilitiesDmsAsync(AvailabilityRequest availabilityRequest)
        {
            var httpRequest = new HttpRequest<List<DmsDealerAvailability>>
            {
                ApiDefaultMediaType = _prestigeConfiguration.ApiDefaultMediaType,
                ApiPlatformChannel = _prestigeConfiguration.ApiPlatformChannel,
                JsonSerializerSettings = _prestigeConfiguration.DefaultJsonSerializerSettings,
                Url = string.Format(_prestigeConfiguration.PrestigeBaseUrl + _prestigeConfiguration.GetDmsBetweenDatesAvailability, availabilityRequest.DealerId, availabilityRequest.StartDate, availabilityRequest.EndDate),
            };

            var response = await _apiManagerService.GetAsync<List<DmsDealerAvailability>>(httpRequest);

            if (response.IsSuccess)
            {
                return response.Result;
            }

            throw response.Exception;
        }
        /// <summary>
        /// The template has a single placeholder, filled with dealerId.
        /// </summary>
        public async Task<DealerAppointmentInformation> GetDealerAppointmentInformationAsync(string dealerId)
        {
            var httpRequest = new HttpRequest<DealerAppointmentInformation>
            {
                ApiDefaultMediaType = _prestigeConfiguration.ApiDefaultMediaType,
                ApiPlatformChannel = _prestigeConfiguration.ApiPlatformChannel,
                JsonSerializerSettings = _prestigeConfiguration.DefaultJsonSerializerSettings,
                Url = string.Format(_prestigeConfiguration.PrestigeBaseUrl + _prestigeConfiguration.GetDealerAppointmentInformation, dealerId),
            };

            var response = await _apiManagerService.GetAsync<DealerAppointmentInformation>(httpRequest);

            if (response.IsSuccess)
            {
                return response.Result;
            }
            throw response.Exception;
        }

        /// <summary>
        /// The placeholders take DealerId, AssessorCode and ForDate, in that order.
        /// </summary>
        public async Task<List<AssessorSlot>> GetAssessorSlots(AssessorSlotAvailabilityRequest availabilityRequest)
        {
            var httpRequest = new HttpRequest<List<AssessorSlot>>
            {
                ApiDefaultMediaType = _prestigeConfiguration.ApiDefaultMediaType,
                ApiPlatformChannel = _prestigeConfiguration.ApiPlatformChannel,
                JsonSerializerSettings = _prestigeConfiguration.DefaultJsonSerializerSettings,
                Url = string.Format(_prestigeConfiguration.PrestigeBaseUrl + _prestigeConfiguration.GetAssessorSlotAvailability,
                    availabilityRequest.DealerId,
                    availabilityRequest.AssessorCode,
                    availabilityRequest.ForDate)
            };

            var response = await _apiManagerService.GetAsync<List<AssessorSlot>>(httpRequest);

            if (response.IsSuccess)
            {
                return response.Result;
            }

            throw response.Exception;
        }

        /// <summary>
        /// Posts the appointment as the request body and returns the appointment object the server
        /// sends back.
        /// </summary>
        public async Task<DmsAppointment> CreateDmsAppointment(DmsAppointment dmsAppointment)
        {
            var httpRequest = new HttpRequest<DmsAppointment>
            {
                ApiDefaultMediaType = _prestigeConfiguration.ApiDefaultMediaType,
                ApiPlatformChannel = _prestigeConfiguration.ApiPlatformChannel,
                JsonSerializerSettings = _prestigeConfiguration.DefaultJsonSerializerSettings,
                Url = string.Format(_prestigeConfiguration.PrestigeBaseUrl + _prestigeConfiguration.PostDmsAppointment),
                Data = dmsAppointment
            };

            var response = await _apiManagerService.TryPostAsync<DmsAppointment, DmsAppointment>(httpRequest);

            if (response.IsSuccess)
            {
                return response.Result;
            }

            // The fallback gives the caller a generic exception when the response carries none;
            // throwing a null reference would otherwise raise a NullReferenceException in its
            // place.
            throw response.Exception ?? new Exception("Error inesperado en el servidor.");
        }

        /// <summary>
        /// Failures do not throw here: the caller gets the raw ApiResponse and must check
        /// IsSuccess. The pin code fills the template's only placeholder.
        /// </summary>
        public async Task<ApiResponse<DmsAppointment>> DeleteDmsAppointment(string pinCode)
        {
            var httpRequest = new HttpRequest<DmsAppointment>
            {
                ApiDefaultMediaType = _prestigeConfiguration.ApiDefaultMediaType,
                ApiPlatformChannel = _prestigeConfiguration.ApiPlatformChannel,
                JsonSerializerSettings = _prestigeConfiguration.DefaultJsonSerializerSettings,
                Url = string.Format(_prestigeConfiguration.PrestigeBaseUrl + _prestigeConfiguration.DeleteDmsAppointment, pinCode)
            };

            return await _apiManagerService.DeleteAsync<DmsAppointment>(httpRequest);
        }

        /// <summary>
        /// Returns the raw ApiResponse, so the caller checks IsSuccess. The username fills
        /// placeholder {0}.
        /// </summary>
        public async Task<ApiResponse<List<AppointmentResponse>>> GetDmsAppointment(string username)
        {
            var httpRequest = new HttpRequest<List<AppointmentResponse>>
            {
                ApiDefaultMediaType = _prestigeConfiguration.ApiDefaultMediaType,
                ApiPlatformChannel = _prestigeConfiguration.ApiPlatformChannel,
                JsonSerializerSettings = _prestigeConfiguration.DefaultJsonSerializerSettings,
                Url = string.Format(_prestigeConfiguration.PrestigeBaseUrl + _prestigeConfiguration.GetDmsAppointment, username)
            };

            return await _apiManagerService.GetAsync<List<AppointmentResponse>>(httpRequest);
        }

        /// <summary>
        /// Sends one image as a multipart form part named "images". The file name is a fixed prefix
        /// plus the local time in yyyyMMddHHmmss form, which is 14 digits, so the name is precise
        /// to the second.
        /// </summary>
        public async Task UploadDmsAppointmentImage(byte[] file, string appointmentPinCode)
        {
            // The boundary is a fixed string passed in, not one generated for each request.
            var form = new MultipartFormDataContent("---8d0f01e6b3b5dafaaadaad");

            var content = new ByteArrayContent(file);

            // The part is declared as JPEG, so callers must pass JPEG bytes to match this header.
            content.Headers.ContentType = MediaTypeHeaderValue.Parse("image/jpeg");

            content.Headers.ContentDisposition = new ContentDispositionHeaderValue("form-data")
            {
                Name = "images",
                FileName = "carroceria" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".jpg"
            };

            // The part is added without a separate name because its Content-Disposition already
            // carries the name and file name.
            form.Add(content);

            // This URL is built by plain concatenation, not string.Format: the pin code follows
            // the appointment-creation endpoint after a slash. The form is set as Data and is also
            // passed to PostPhotoAsync as its own argument.
            var httpRequest = new HttpRequest<MultipartFormDataContent>
            {
                ApiDefaultMediaType = _prestigeConfiguration.ApiDefaultMediaType,
                ApiPlatformChannel = _prestigeConfiguration.ApiPlatformChannel,
                JsonSerializerSettings = _prestigeConfiguration.DefaultJsonSerializerSettings,
                Data = form,
                Url = _prestigeConfiguration.PrestigeBaseUrl + _prestigeConfiguration.PostDmsAppointment + "/" + appointmentPinCode
            };

            // A failed upload is thrown, as the other calls here do, so the caller does not take
            // the image as stored.
            var result = await _apiManagerService.PostPhotoAsync<MultipartFormDataContent, NullRequest>(httpRequest, form);
            if (!result.IsSuccess)
                throw result.Exception ?? new Exception("Error inesperado en el servidor.");
        }
    }
}
