/*
 * Wraps the customer endpoints of a remote HTTP API behind ICustomerService. Every method builds
 * an HttpRequest from values in IPrestigeConfiguration: the media type and platform channel, plus
 * credentials or serializer settings on some calls. It forms the URL by formatting the base URL
 * joined to an endpoint template, then hands the request to IApiManagerService, which performs the
 * GET, PUT, POST or DELETE. Calls for the signed-in customer read the id from the authentication
 * service's Account, while other calls take the id as a parameter. Several read methods store
 * their result in public properties, so each property holds whatever the matching call that
 * finished last returned.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using ZalreRen.Library.Configuration;
using ZalreRen.Library.Contracts;
using ZalreRen.Library.Dtos;
using CommonServiceLocator;

namespace ZalreRen.Library.Services
{
    /// <summary>
    /// Holds no HTTP logic of its own: transport, serialization and error handling sit behind
    /// IApiManagerService. This class only decides what goes into each request and which part of
    /// the response reaches the caller.
    /// </summary>
    public class CustomerService : ICustomerService
    {
        /// <summary>
        /// Supplies the base URL, every endpoint template and the per-request headers and settings.
        /// It is read on every call, so a change to it applies from the next request onward.
        /// </summary>
        private readonly IPrestigeConfiguration _prestigeConfiguration;
        private readonly IApiManagerService _apiManagerService;
        private readonly IAuthenticationService _authenticationService;

        /// <summary>
        /// Cached results of the last read calls. They stay null until a matching Get method
        /// completes, and no write method such as PutCustomerAsync or PostCustomerVehicleAsync
        /// updates them.
        /// </summary>
        public Customer Customer { get; set; }
        public List<Device> Devices { get; set; }
        public List<CustomerVehicle> Vehicles { get; set; }
        public List<CustomerPreference> Preferences { get; set; }

        /// <summary>
        /// Dependencies are stored without null checks, so a missing one only shows up as an
        /// exception when a method first uses it.
        /// </summary>
        public CustomerService(IPrestigeConfiguration prestigeConfiguration,
                                  IApiManagerService apiManagerService, IAuthenticationService authenticationService)
        {
            _prestigeConfiguration = prestigeConfiguration;
            _apiManagerService = apiManagerService;
            _authenticationService = authenticationService;
        }

        /// <summary>
        /// Fetches the signed-in customer. The id comes from the authentication service's Account,
        /// which must already be set or building the URL throws.
        /// </summary>
        public async Task<Customer> GetCustomerAsync()
        {
            // The base URL and the endpoint template are concatenated first and the result is used
            // as the format string. A {0} placeholder anywhere in the combined text receives the
            // customer id, so an endpoint ending in {0} with id 42 yields a URL ending in 42.
            // Literal braces in either part would also be read as format items.
            var request = new HttpRequest<Customer>
            {
                RequestUsername = _prestigeConfiguration.ApiRequestUserName,
                RequestPassword = _prestigeConfiguration.ApiRequestPass,
                ApiDefaultMediaType = _prestigeConfiguration.ApiDefaultMediaType,
                ApiPlatformChannel = _prestigeConfiguration.ApiPlatformChannel,
                Url = string.Format(_prestigeConfiguration.PrestigeBaseUrl + _prestigeConfiguration.GetCustomerEndpoint, _authenticationService.Account.CustomerId)
            };

            var response = await _apiManagerService.GetAsync<Customer>(request);
            // Caches the result before returning it, replacing any customer loaded earlier by
            // GetCustomerByIdAsync or GetCompleteCustomerAsync.
            Customer = response.Result;

            return response.Result;
        }

        /// <summary>
        /// Loads the customer together with vehicles, devices and preferences in one request and
        /// refreshes all four cached properties from that single response.
        /// </summary>
        public async Task<CompleteCustomer> GetCompleteCustomerAsync(string customerId)
        {
            var request = new HttpRequest<CompleteCustomer>
            {
                RequestUsername = _prestigeConfiguration.ApiRequestUserName,
                RequestPassword = _prestigeConfiguration.ApiRequestPass,
                ApiDefaultMediaType = _prestigeConfiguration.ApiDefaultMediaType,
                ApiPlatformChannel = _prestigeConfiguration.ApiPlatformChannel,
                Url = string.Format(_prestigeConfiguration.PrestigeBaseUrl + _prestigeConfiguration.GetCompleteCustomerFormatEndpoint, customerId)
            };

            // Result is dereferenced below without a check. A null result therefore throws on the
            // first assignment, before any cached property has changed.
            var response = await _apiManagerService.GetAsync<CompleteCustomer>(request);

            Customer = response.Result.Customer;
            // Null collections become empty lists, so Vehicles, Devices and Preferences can be
            // enumerated after this call without null checks. The separate Get method for each
            // list stores whatever the server returned instead.
            Vehicles = response.Result.Vehicles ?? new List<CustomerVehicle>();
            Devices = response.Result.Devices ?? new List<Device>();
            Preferences = response.Result.CustomerPreferences ?? new List<CustomerPreference>();

            return response.Result;
        }

        /// <summary>
        /// Builds the same request as GetCustomerAsync but for an explicit id, so it can load a
        /// customer other than the one in Account. The result still replaces the cached Customer.
        /// </summary>
        public async Task<Customer> GetCustomerByIdAsync(string customerId)
        {
            var request = new HttpRequest<Customer>
            {
                RequestUsername = _prestigeConfiguration.ApiRequestUserName,
                RequestPassword = _prestigeConfiguration.ApiRequestPass,
                ApiDefaultMediaType = _prestigeConfiguration.ApiDefaultMediaType,
                ApiPlatformChannel = _prestigeConfiguration.ApiPlatformChannel,
                Url = string.Format(_prestigeConfiguration.PrestigeBaseUrl + _prestigeConfiguration.GetCustomerEndpoint, customerId)
            };

            var response = await _apiManagerService.GetAsync<Customer>(request);

            Customer = response.Result;
            return response.Result;
        }

        /// <summary>
        /// Sends the customer as the body of a PUT to the signed-in customer's URL. The id in the
        /// URL comes from Account, not from the customer object passed in.
        /// </summary>
        public async Task<NullRequest> PutCustomerAsync(Customer customer)
        {
            // Like the other write requests here, this one sets serializer settings for the body
            // and carries no request user name or password.
            var request = new HttpRequest<Customer>
            {
                ApiDefaultMediaType = _prestigeConfiguration.ApiDefaultMediaType,
                ApiPlatformChannel = _prestigeConfiguration.ApiPlatformChannel,
                JsonSerializerSettings = _prestigeConfiguration.DefaultJsonSerializerSettings,
                Data = customer,
                Url = string.Format(_prestigeConfiguration.PrestigeBaseUrl + _prestigeConfiguration.PutCustomerEndpoint, _authenticationService.Account.CustomerId)
            };

            // Only Result reaches the caller; the rest of the ApiResponse, including IsSuccess, is
            // discarded here.
            var response = await _apiManagerService.PutAsync<Customer, NullRequest>(request);

            return response.Result;
        }

        /// <summary>
        /// Fetches devices for the given id and stores the list exactly as returned, so Devices may
        /// become null after this call.
        /// </summary>
        public async Task<List<Device>> GetDevicesByIdAsync(string customerId)
        {
            var request = new HttpRequest<List<Device>>
            {
                RequestUsername = _prestigeConfiguration.ApiRequestUserName,
                RequestPassword = _prestigeConfiguration.ApiRequestPass,
                ApiDefaultMediaType = _prestigeConfiguration.ApiDefaultMediaType,
                ApiPlatformChannel = _prestigeConfiguration.ApiPlatformChannel,
                Url = string.Format(_prestigeConfiguration.PrestigeBaseUrl + _prestigeConfiguration.GetCustomerDevicesEndpoint, customerId)
            };

            var response = await _apiManagerService.GetAsync<List<Device>>(request);

            Devices = response.Result;
            return response.Result;
        }

        /// <summary>
        /// The URL takes two arguments: the signed-in customer id fills {0} and device.Id fills
        /// {1}. device must be non-null or building the URL throws, and a null Id formats as an
        /// empty segment.
        /// </summary>
        public async Task<NullRequest> PutCustomerDeviceAsync(Device device)
        {
            var request = new HttpRequest<Device>
            {
                ApiDefaultMediaType = _prestigeConfiguration.ApiDefaultMediaType,
                ApiPlatformChannel = _prestigeConfiguration.ApiPlatformChannel,
                JsonSerializerSettings = _prestigeConfiguration.DefaultJsonSerializerSettings,
                Data = device,
                Url = string.Format(_prestigeConfiguration.PrestigeBaseUrl + _prestigeConfiguration.PutCustomerDeviceEndpoint, _authenticationService.Account.CustomerId, device.Id)
            };

            var response = await _apiManagerService.PutAsync<Device, NullRequest>(request);

            return response.Result;
        }

        /// <summary>
        /// Returns the vehicles for the given id and stores them in Vehicles exactly as returned,
        /// null included.
        /// </summary>
        public async Task<List<CustomerVehicle>> GetCustomerVehiclesByIdAsync(string customerId)
        {
            var request = new HttpRequest<List<CustomerVehicle>>
            {
                ApiDefaultMediaType = _prestigeConfiguration.ApiDefaultMediaType,
                ApiPlatformChannel = _prestigeConfiguration.ApiPlatformChannel,
                JsonSerializerSettings = _prestigeConfiguration.DefaultJsonSerializerSettings,
                Url = string.Format(_prestigeConfiguration.PrestigeBaseUrl + _prestigeConfiguration.GetCustomerVehiclesEndpoint, customerId)
            };

            var response = await _apiManagerService.GetAsync<List<CustomerVehicle>>(request);

            Vehicles = response.Result;
            return response.Result;
        }

        /// <summary>
        /// Returns the whole ApiResponse rather than only the created vehicle, so the caller can
        /// check IsSuccess as well as read Result. The cached Vehicles list is not touched.
        /// </summary>
        public async Task<ApiResponse<CustomerVehicle>> PostCustomerVehicleAsync(CustomerVehicle vehicle)
        {
            var request = new HttpRequest<CustomerVehicle>
            {
                ApiDefaultMediaType = _prestigeConfiguration.ApiDefaultMediaType,
                ApiPlatformChannel = _prestigeConfiguration.ApiPlatformChannel,
                JsonSerializerSettings = _prestigeConfiguration.DefaultJsonSerializerSettings,
                Data = vehicle,
                Url = string.Format(_prestigeConfiguration.PrestigeBaseUrl + _prestigeConfiguration.PostCustomerVehicleEndpoint, _authenticationService.Account.CustomerId)
            };

            return await _apiManagerService.PostAsync<CustomerVehicle, CustomerVehicle>(request);
        }

        /// <summary>
        /// Both ids are passed in explicitly and fill {0} and {1} of the delete template. Account
        /// is not read here.
        /// </summary>
        public async Task<bool> DeleteCustomerVehicle(string customerId, string vehicleId)
        {
            var request = new HttpRequest<NullRequest>
            {
                ApiDefaultMediaType = _prestigeConfiguration.ApiDefaultMediaType,
                ApiPlatformChannel = _prestigeConfiguration.ApiPlatformChannel,
                JsonSerializerSettings = _prestigeConfiguration.DefaultJsonSerializerSettings,
                Url = string.Format(_prestigeConfiguration.PrestigeBaseUrl + _prestigeConfiguration.DeleteCustomerVehicleEndpoint, customerId, vehicleId)
            };

            var response = await _apiManagerService.DeleteAsync<NullRequest>(request);

            // Any body returned by the delete is ignored; the caller learns only whether the call
            // succeeded.
            return response.IsSuccess;
        }

        /// <summary>
        /// Updates one vehicle of the signed-in customer. vehicle.Id fills the second URL
        /// placeholder, so vehicle must be non-null, and the response body is read as a
        /// BasicResponse.
        /// </summary>
        public async Task<BasicResponse> PutCustomerVehicleAsync(CustomerVehicle vehicle)
        {
            var request = new HttpRequest<CustomerVehicle>
            {
                ApiDefaultMediaType = _prestigeConfiguration.ApiDefaultMediaType,
                ApiPlatformChannel = _prestigeConfiguration.ApiPlatformChannel,
                JsonSerializerSettings = _prestigeConfiguration.DefaultJsonSerializerSettings,
                Data = vehicle,
                Url = string.Format(_prestigeConfiguration.PrestigeBaseUrl + _prestigeConfiguration.PutCustomerVehicleEndpoint, _authenticationService.Account.CustomerId, vehicle.Id)
            };

            var response = await _apiManagerService.PutAsync<CustomerVehicle, BasicResponse>(request);

            return response.Result;
        }

        /// <summary>
        /// The boolean travels only in the URL, as the second format argument. bool.ToString gives
        /// "True" or "False", so passing true puts the segment "True" into the URL.
        /// </summary>
        public async Task<Customer> PutCustomerRgpdAsync(bool rgpd)
        {
            // The body is a new Customer whose Id is the literal "id"; no data from the current
            // customer is sent in it.
            var request = new HttpRequest<Customer>
            {
                ApiDefaultMediaType = _prestigeConfiguration.ApiDefaultMediaType,
                ApiPlatformChannel = _prestigeConfiguration.ApiPlatformChannel,
                JsonSerializerSettings = _prestigeConfiguration.DefaultJsonSerializerSettings,
                Data = new Customer { Id = "id" },
                Url = string.Format(_prestigeConfiguration.PrestigeBaseUrl + _prestigeConfiguration.PutCustomerRgpdEndpoint, _authenticationService.Account.CustomerId, rgpd.ToString())
            };

            var response = await _apiManagerService.PutAsync<Customer, Customer>(request);

            return response.Result;
        }

        /// <summary>
        /// Posts onboarding data to a fixed endpoint by plain concatenation with no format
        /// arguments. No customer id is needed and Account is not read.
        /// </summary>
        public async Task<OnBoardingComplete> PostRegistrationOnBoardingAsync(OnBoarding onBoarding)
        {
            var request = new HttpRequest<OnBoarding>
            {
                ApiDefaultMediaType = _prestigeConfiguration.ApiDefaultMediaType,
                ApiPlatformChannel = _prestigeConfiguration.ApiPlatformChannel,
                JsonSerializerSettings = _prestigeConfiguration.DefaultJsonSerializerSettings,
                Data = onBoarding,
                Url = _prestigeConfiguration.PrestigeBaseUrl + _prestigeConfiguration.PostRegistrationOnBoardingEndpoint
            };

            var response = await _apiManagerService.PostAsync<OnBoarding, OnBoardingComplete>(request);

            return response.Result;
        }

        /// <summary>
        /// Reads the customer's preferences for the given id and stores them in Preferences exactly
        /// as returned, possibly null.
        /// </summary>
        public async Task<List<CustomerPreference>> GetCustomerProfileByIdAsync(string customerId)
        {
            var request = new HttpRequest<List<CustomerPreference>>
            {
                ApiDefaultMediaType = _prestigeConfiguration.ApiDefaultMediaType,
                ApiPlatformChannel = _prestigeConfiguration.ApiPlatformChannel,
                JsonSerializerSettings = _prestigeConfiguration.DefaultJsonSerializerSettings,
                Url = string.Format(_prestigeConfiguration.PrestigeBaseUrl + _prestigeConfiguration.GetCustomerProfileEndpoint, customerId)
            };

            var response = await _apiManagerService.GetAsync<List<CustomerPreference>>(request);

            Preferences = response.Result;
            return response.Result;
        }

        /// <summary>
        /// Posts the given preferences for the signed-in customer and returns what the server sends
        /// back. It does not update the cached Preferences.
        /// </summary>
        public async Task<List<CustomerPreference>> PostCustomerProfileAsync(List<CustomerPreference> preferences)
        {
            var request = new HttpRequest<List<CustomerPreference>>
            {
                ApiDefaultMediaType = _prestigeConfiguration.ApiDefaultMediaType,
                ApiPlatformChannel = _prestigeConfiguration.ApiPlatformChannel,
                JsonSerializerSettings = _prestigeConfiguration.DefaultJsonSerializerSettings,
                Data = preferences,
                Url = string.Format(_prestigeConfiguration.PrestigeBaseUrl + _prestigeConfiguration.PostCustomerProfileEndpoint, _authenticationService.Account.CustomerId)
            };

            var response = await _apiManagerService.PostAsync<List<CustomerPreference>, List<CustomerPreference>>(request);

            return response.Result;
        }

        /// <summary>
        /// Uploads a JPEG profile photo as multipart form data with two parts: the image bytes
        /// under the name "file" and a text field named "photoId".
        /// </summary>
        public async Task<NullRequest> PostCustomerProfilePhotoAsync(byte[] image)
        {
            // A fixed boundary is passed to MultipartFormDataContent, so every upload from this
            // method uses the same delimiter between parts.
            var boundaryString = "---8d0f01e6b3b5dafaaadaad";

            // The text part's value is a fixed literal, sent unchanged with every profile photo
            // upload.
            var idPhotoTag = new StringContent("IDaudiImage");

            var content = new MultipartFormDataContent(boundaryString);
            var photo = new ByteArrayContent(image);
            // The image part is labelled image/jpeg whatever bytes are supplied; this method does
            // not inspect image.
            photo.Headers.ContentType = MediaTypeHeaderValue.Parse("image/jpeg");
            // The disposition is set on the part itself because content.Add below adds the photo
            // without a name. The file name embeds DateTime.Now formatted by the current culture,
            // so its exact text varies with locale.
            photo.Headers.ContentDisposition = new ContentDispositionHeaderValue("form-data")
            {
                Name = "file",
                FileName = "ValviviaPerfil" + DateTime.Now.ToString() + ".jpg"
            };

            content.Add(photo);
            // This overload of Add gives the text part the form-data name "photoId".
            content.Add(idPhotoTag, "photoId");

            var request = new HttpRequest<MultipartFormDataContent>
            {
                ApiDefaultMediaType = _prestigeConfiguration.ApiDefaultMediaType,
                ApiPlatformChannel = _prestigeConfiguration.ApiPlatformChannel,
                JsonSerializerSettings = _prestigeConfiguration.DefaultJsonSerializerSettings,
                Data = content,
                Url = string.Format(_prestigeConfiguration.PrestigeBaseUrl + _prestigeConfiguration.PostCustomerProfilePhotoEndpoint, _authenticationService.Account.CustomerId)
            };

            // The same content object is both the request's Data and the second argument to
            // PostPhotoAsync, and only Result is returned.
            var response = await _apiManagerService.PostPhotoAsync<MultipartFormDataContent, NullRequest>(request, content);

            return response.Result;
        }

        /// <summary>
        /// The favorite is sent with PostAsync to a fixed endpoint that has no id in the URL. The
        /// full ApiResponse of Customer is returned, and the cached Customer is not updated.
        /// </summary>
        public async Task<ApiResponse<Customer>> PutFavoriteVehicle(CustomerFavoriteVehicle favorite)
        {
            var request = new HttpRequest<CustomerFavoriteVehicle>
            {
                ApiDefaultMediaType = _prestigeConfiguration.ApiDefaultMediaType,
                ApiPlatformChannel = _prestigeConfiguration.ApiPlatformChannel,
                JsonSerializerSettings = _prestigeConfiguration.DefaultJsonSerializerSettings,
                Data = favorite,
                Url = _prestigeConfiguration.PrestigeBaseUrl + _prestigeConfiguration.PostCustomerProfileFavoriteVehicleEndpoint
            };

            return await _apiManagerService.PostAsync<CustomerFavoriteVehicle, Customer>(request);
        }

        /// <summary>
        /// Reads notifications for the given id using the configured request credentials and
        /// returns them without caching.
        /// </summary>
        public async Task<CollectionsNotification> GetCustomerNotificationsAsync(string customerId)
        {
            var request = new HttpRequest<CollectionsNotification>
            {
                RequestUsername = _prestigeConfiguration.ApiRequestUserName,
                RequestPassword = _prestigeConfiguration.ApiRequestPass,
                ApiDefaultMediaType = _prestigeConfiguration.ApiDefaultMediaType,
                ApiPlatformChannel = _prestigeConfiguration.ApiPlatformChannel,
                JsonSerializerSettings = _prestigeConfiguration.DefaultJsonSerializerSettings,
                Url = string.Format(_prestigeConfiguration.PrestigeBaseUrl + _prestigeConfiguration.GetCustomerNotificationsEndpoint, customerId)
            };

            var response = await _apiManagerService.GetAsync<CollectionsNotification>(request);

            return response.Result;
        }

        /// <summary>
        /// version fills {0} and forceUpdatePlatform fills {1} of the ForceUpdateiOSEndpoint
        /// template. The result is returned without caching.
        /// </summary>
        public async Task<ForceUpdateResponse> GetForceUpdate(string version, string forceUpdatePlatform)
        {
            var request = new HttpRequest<ForceUpdateResponse>
            {
                RequestUsername = _prestigeConfiguration.ApiRequestUserName,
                RequestPassword = _prestigeConfiguration.ApiRequestPass,
                ApiDefaultMediaType = _prestigeConfiguration.ApiDefaultMediaType,
                ApiPlatformChannel = _prestigeConfiguration.ApiPlatformChannel,
                JsonSerializerSettings = _prestigeConfiguration.DefaultJsonSerializerSettings,
                Url = string.Format(_prestigeConfiguration.PrestigeBaseUrl + _prestigeConfiguration.ForceUpdateiOSEndpoint, version, forceUpdatePlatform)
            };

            var response = await _apiManagerService.GetAsync<ForceUpdateResponse>(request);

            return response.Result;
        }

        /// <summary>
        /// Looks up a PlateVin by plate. The plate string is inserted into the URL as given, with
        /// no escaping in this method.
        /// </summary>
        public async Task<PlateVin> GetVinByPlateAsync(string plate)
        {
            var request = new HttpRequest<PlateVin>
            {
                ApiDefaultMediaType = _prestigeConfiguration.ApiDefaultMediaType,
                ApiPlatformChannel = _prestigeConfiguration.ApiPlatformChannel,
                JsonSerializerSettings = _prestigeConfiguration.DefaultJsonSerializerSettings,
                Url = string.Format(_prestigeConfiguration.PrestigeBaseUrl + _prestigeConfiguration.GetVinByPlateFormatEndpoint, plate)
            };

            var response = await _apiManagerService.GetAsync<PlateVin>(request);

            return response.Result;
        }

        /// <summary>
        /// Uploads a vehicle photo with the same two-part layout as PostCustomerProfilePhotoAsync.
        /// It returns the full ApiResponse, so the caller gets both the updated vehicle and
        /// IsSuccess.
        /// </summary>
        public async Task<ApiResponse<CustomerVehicle>> UpdateVehiclePhoto(string vehicleId, byte[] image)
        {
            var idPhotoTag = new StringContent("IDCustomerVehicleImage");

            // No boundary is passed here, so MultipartFormDataContent generates its own for each
            // upload.
            var content = new MultipartFormDataContent();
            var photo = new ByteArrayContent(image);
            photo.Headers.ContentType = MediaTypeHeaderValue.Parse("image/jpeg");
            photo.Headers.ContentDisposition = new ContentDispositionHeaderValue("form-data")
            {
                Name = "file",
                FileName = "CustomerVehicle" + DateTime.Now.ToString() + ".jpg"
            };

            content.Add(photo);
            content.Add(idPhotoTag, "photoId");

            var request = new HttpRequest<MultipartFormDataContent>
            {
                ApiDefaultMediaType = _prestigeConfiguration.ApiDefaultMediaType,
                ApiPlatformChannel = _prestigeConfiguration.ApiPlatformChannel,
                JsonSerializerSettings = _prestigeConfiguration.DefaultJsonSerializerSettings,
                Data = content,
                Url = string.Format(_prestigeConfiguration.PrestigeBaseUrl + _prestigeConfiguration.PostCustomerVehiclePhotoEndpoint, vehicleId, _authenticationService.Account.CustomerId)
            };

            // In PostCustomerVehiclePhotoEndpoint, vehicleId fills {0} and the signed-in customer
            // id fills {1}; the template must expect that order.
            return await _apiManagerService.PostPhotoAsync<MultipartFormDataContent, CustomerVehicle>(request, content);
        }
        /// <summary>
        /// Sends a DELETE to the same URL that UpdateVehiclePhoto posts to, built with the same
        /// argument order, and returns only whether the call succeeded.
        /// </summary>
        public async Task<bool> RemoveVehiclePhoto(string vehicleId)
        {
            var request = new HttpRequest<NullRequest>
            {
                ApiDefaultMediaType = _prestigeConfiguration.ApiDefaultMediaType,
                ApiPlatformChannel = _prestigeConfiguration.ApiPlatformChannel,
                JsonSerializerSettings = _prestigeConfiguration.DefaultJsonSerializerSettings,
                Url = string.Format(_prestigeConfiguration.PrestigeBaseUrl + _prestigeConfiguration.PostCustomerVehiclePhotoEndpoint, vehicleId, _authenticationService.Account.CustomerId)
            };

            var response = await _apiManagerService.DeleteAsync<NullRequest>(request);

            return response.IsSuccess;
        }
    }
}
