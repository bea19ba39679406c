/*
 * Sends one JSON POST per call through IApiManagerService, building the request from configuration
 * values and the caller's data, and keeps no state between calls.
 */
using ZalreRen.Library.Configuration;
using ZalreRen.Library.Contracts;
using ZalreRen.Library.Dtos;
using System.Net.Http;
using System.Threading.Tasks;

namespace ZalreRen.Library.Services
{
	/// <summary>
	/// Posts dash-camera data and returns the server's ValviviaCam reply.
	/// </summary>
	public class ValviviaCamService : IValviviaCamService
	{
		private readonly IPrestigeConfiguration _prestigeConfiguration;
		private readonly IApiManagerService _apiManagerService;

		public ValviviaCamService(IPrestigeConfiguration configurationService,
			IApiManagerService apiManagerService)
		{
			_prestigeConfiguration = configurationService;
			_apiManagerService = apiManagerService;
		}

		public async Task<ValviviaCam> PostValviviaCamAsync(ValviviaCamInfo valviviaCamInfo)
		{
			var request = new HttpRequest<ValviviaCamInfo>
			{
				ApiDefaultMediaType = _prestigeConfiguration.ApiDefaultMediaType,
				ApiPlatformChannel = _prestigeConfiguration.ApiPlatformChannel,				
				JsonSerializerSettings = _prestigeConfiguration.DefaultJsonSerializerSettings,
				Data = valviviaCamInfo,
				Url = string.Format(_prestigeConfiguration.PostValviviaCamEndpoint)
			};

			var result = await _apiManagerService.PostAsync<ValviviaCamInfo, ValviviaCam>(request);

			// Result is returned without checking IsSuccess.
			return result.Result;			
		}
	}
}
