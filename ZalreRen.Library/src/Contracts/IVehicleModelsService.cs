/*
 * Declares asynchronous loading of vehicle models, plus a settable list property that holds
 * vehicles.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ZalreRen.Library.Contracts
{
    using ZalreRen.Library.Dtos;
    public interface IVehicleModelsService
    {
        Task<List<Vehicle>> GetVehicleModelsAsync();
        List<Vehicle> Vehicles { get; set; }
    }
}
