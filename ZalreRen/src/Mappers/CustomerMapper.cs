/*
 * Turns a customer vehicle DTO into the app's vehicle model through an extension method that
 * copies each field across one for one.
 */
using ZalreRen.Library.Dtos;
using ZalreRen.Models;

namespace ZalreRen.Mappers
{
    /// <summary>
    /// Being static, this class can hold the extension method, so any code that imports
    /// ZalreRen.Mappers can write vehicle.MapCustomerVehicleModel().
    /// </summary>
    public static class CustomerMapper
    {
        /// <summary>
        /// Every mapped vehicle starts unselected. The vehicle must be non-null.
        /// </summary>
        public static CustomerVehicleModel MapCustomerVehicleModel(this CustomerVehicle vehicle) => new CustomerVehicleModel
        {
            Id = vehicle.Id,
            ModelCode = vehicle.ModelCode,
            ModelName = vehicle.ModelName,
            Name = vehicle.Name,
            Plate = vehicle.Plate,
            Vin = vehicle.Vin,
            PhotoSrc = vehicle.PhotoSrc,
            IsFavorite = vehicle.IsFavorite,
            IsSelected = false
        };
    }
}
