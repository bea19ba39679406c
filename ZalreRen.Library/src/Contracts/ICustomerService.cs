/*
 * Customer contract that pairs settable cached state (Customer, Devices, Vehicles and Preferences)
 * with async calls that fetch, create, update or delete that data, mostly addressed by customer id
 * or vehicle id.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

using ZalreRen.Library.Dtos;

namespace ZalreRen.Library.Contracts
{
    public interface ICustomerService
    {
        Customer Customer { get; set; }
        List<Device> Devices { get; set; }

        List<CustomerVehicle> Vehicles { get; set; }

        List<CustomerPreference> Preferences { get; set; }

        Task<OnBoardingComplete> PostRegistrationOnBoardingAsync(OnBoarding onBoarding);

        Task<Customer> GetCustomerAsync();

        Task<CompleteCustomer> GetCompleteCustomerAsync(string customerId);

        Task<Customer> GetCustomerByIdAsync(string customerId);

        Task<NullRequest> PutCustomerAsync(Customer customer);

        Task<List<CustomerPreference>> PostCustomerProfileAsync(
            List<CustomerPreference> preferences);

        Task<NullRequest> PostCustomerProfilePhotoAsync(byte[] image);

        Task<List<Device>> GetDevicesByIdAsync(string customerId);

        Task<NullRequest> PutCustomerDeviceAsync(Device device);

        Task<List<CustomerVehicle>> GetCustomerVehiclesByIdAsync(string customerId);

        /// <summary>
        /// Returns the full ApiResponse, so the caller checks IsSuccess itself.
        /// PutCustomerVehicleAsync returns only a BasicResponse.
        /// </summary>
        Task<ApiResponse<CustomerVehicle>> PostCustomerVehicleAsync(CustomerVehicle vehicle);

        Task<BasicResponse> PutCustomerVehicleAsync(CustomerVehicle vehicle);

        Task<ApiResponse<Customer>> PutFavoriteVehicle(CustomerFavoriteVehicle favorite);

        Task<Customer> PutCustomerRgpdAsync(bool rgpd);
        
        /// <summary>
        /// Reports the outcome as a bool instead of a response object, as RemoveVehiclePhoto does.
        /// </summary>
        Task<bool> DeleteCustomerVehicle(string customerId, string vehicleId);

        Task<List<CustomerPreference>> GetCustomerProfileByIdAsync(string customerId);

        Task<CollectionsNotification> GetCustomerNotificationsAsync(string customerId);

        Task<ForceUpdateResponse> GetForceUpdate(string version, string forceUpdatePlatform);

        Task<PlateVin> GetVinByPlateAsync(string plate);

        /// <summary>
        /// Takes the raw image bytes for one vehicle and, like PostCustomerVehicleAsync, returns an
        /// ApiResponse of CustomerVehicle.
        /// </summary>
        Task<ApiResponse<CustomerVehicle>> UpdateVehiclePhoto(string vehicleId, byte[] image);

        Task<bool> RemoveVehiclePhoto(string vehicleId);
    }
}
