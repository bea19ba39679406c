/*
 * Fetches the master vehicle model list through IApiManagerService and keeps the latest result in
 * Vehicles for later readers.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using ZalreRen.Library.Configuration;
using ZalreRen.Library.Contracts;
using ZalreRen.Library.Dtos;

namespace ZalreRen.Library.Services
{
    public class VehicleModelsService : IVehicleModelsService
    {
        /// <summary>
        /// Starts as an empty list from the constructor. Each GetVehicleModelsAsync call replaces
        /// it wholesale with whatever Result the response carries.
        /// </summary>
        public List<Vehicle> Vehicles { get; set; }
        readonly IPrestigeConfiguration _prestigeConfiguration;
        readonly IApiManagerService _apiManagerService;

        public VehicleModelsService(IPrestigeConfiguration prestigeConfiguration, IApiManagerService apiManagerService)
        {
            _prestigeConfiguration = prestigeConfiguration;
            _apiManagerService = apiManagerService;
            Vehicles = new List<Vehicle>();
        }

        public async Task<List<Vehicle>> GetVehicleModelsAsync()
        {
            // Unlike the requests in LoginService, this one carries the configured username and
            // password instead of a bearer token. It sets no Data or serializer settings.
            var httpRequest = new HttpRequest<List<Vehicle>>
            {
                RequestUsername = _prestigeConfiguration.ApiRequestUserName,
                RequestPassword = _prestigeConfiguration.ApiRequestPass,
                ApiDefaultMediaType = _prestigeConfiguration.ApiDefaultMediaType,
                ApiPlatformChannel = _prestigeConfiguration.ApiPlatformChannel,
                Url = _prestigeConfiguration.PrestigeBaseUrl + _prestigeConfiguration.GetMasterVehicleModelsEndpoint
            };
            var response = await _apiManagerService.GetAsync<List<Vehicle>>(httpRequest);
            Vehicles = response.Result;
            return response.Result;
        }
    }
}
