/*
 * Sends assistance requests, cancellations and status queries to the server through
 * IApiManagerService. Each method builds an HttpRequest from the same configuration values: media
 * type, platform channel, serializer settings, and a URL made of PrestigeBaseUrl plus an endpoint.
 * The two POST methods turn a failed call into an empty BasicResponse, while the GET methods pass
 * Result back as the manager gives it. GetAssignedAssistanceAsync also rewrites one status value
 * before returning it.
 */
using ZalreRen.Library.Configuration;
using ZalreRen.Library.Contracts;
using ZalreRen.Library.Dtos;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ZalreRen.Library.Services
{
	public class AssistanceService : IAssistanceService
	{
		private readonly IPrestigeConfiguration _prestigeConfiguration;
		private readonly IApiManagerService _apiManagerService;

		public Assistance Assistance { get; set; }

		public AssistanceService(IPrestigeConfiguration configurationService,
			IApiManagerService apiManagerService)
		{
			_prestigeConfiguration = configurationService;
			_apiManagerService = apiManagerService;
			// Assistance starts as an empty object rather than null, so code that reads it before
			// assigning one still gets an instance.
			Assistance = new Assistance();
		}

		public async Task<BasicResponse> PostAssistanceAsync(Assistance assistance)
		{
			var request = new HttpRequest<Assistance>
			{
				ApiDefaultMediaType = _prestigeConfiguration.ApiDefaultMediaType,
				ApiPlatformChannel = _prestigeConfiguration.ApiPlatformChannel,
				JsonSerializerSettings = _prestigeConfiguration.DefaultJsonSerializerSettings,
				Data = assistance,
				Url = string.Format(_prestigeConfiguration.PrestigeBaseUrl + _prestigeConfiguration.PostAssistanceRequestEndpoint)
			};

			var result = await _apiManagerService.PostAsync<Assistance, BasicResponse>(request);
			// On failure a freshly built BasicResponse is returned instead of Result, so the
			// caller gets an object with default fields and no error detail.
			if (result.IsSuccess)
			{
				return result.Result;	
			}
			else
			{
				return new BasicResponse();
			}
		}

		public async Task<List<Mihsaps>> GetMihsaps()
		{
			var request = new HttpRequest<List<Mihsaps>>
			{
				ApiDefaultMediaType = _prestigeConfiguration.ApiDefaultMediaType,
				ApiPlatformChannel = _prestigeConfiguration.ApiPlatformChannel,
				JsonSerializerSettings = _prestigeConfiguration.DefaultJsonSerializerSettings,
				Url = string.Format(_prestigeConfiguration.PrestigeBaseUrl + _prestigeConfiguration.GetAssistanceMihsapsEndpoint)
			};

			var result = await _apiManagerService.GetAsync<List<Mihsaps>>(request);
			// Result is returned without checking IsSuccess, so on a failed call the caller
			// receives whatever the manager left in it.
			return result.Result;
		}


		public async Task<AssignedAssistance> GetAssignedAssistanceAsync(string CustomerId, string VehicleId)
		{
			var request = new HttpRequest<AssignedAssistance>
			{
				ApiDefaultMediaType = _prestigeConfiguration.ApiDefaultMediaType,
				ApiPlatformChannel = _prestigeConfiguration.ApiPlatformChannel,
				JsonSerializerSettings = _prestigeConfiguration.DefaultJsonSerializerSettings,
				Url = string.Format(_prestigeConfiguration.PrestigeBaseUrl + _prestigeConfiguration.GetAssistanceRequestCustomerVehicleStatusEndpoint, CustomerId, VehicleId)
			};

			var result = await _apiManagerService.GetAsync<AssignedAssistance>(request);

			// Only a successful reply with a non-null body whose status is exactly "Asignado"
			// (case-sensitive) is changed to "Pendiente"; every other status passes through
			// unchanged.
			if (result.IsSuccess && result.Result != null && result.Result.Status == "Asignado")
			{
				result.Result.Status = "Pendiente";
			}

			return result.Result;
		}


		public async Task<AssignedAssistance> GetAssistanceLocationAsync(string AssistanceId)
		{
			var request = new HttpRequest<AssignedAssistance>
			{
				ApiDefaultMediaType = _prestigeConfiguration.ApiDefaultMediaType,
				ApiPlatformChannel = _prestigeConfiguration.ApiPlatformChannel,
				JsonSerializerSettings = _prestigeConfiguration.DefaultJsonSerializerSettings,
				Url = string.Format(_prestigeConfiguration.PrestigeBaseUrl + _prestigeConfiguration.GetAssistanceLocationEndpoint, AssistanceId)
			};

			var result = await _apiManagerService.GetAsync<AssignedAssistance>(request);
			return result.Result;
		}

		public async Task<BasicResponse> CancelAssistance(AssistanceCancellationRequestTO assistanceCancellationRequestTO)
		{
			var request = new HttpRequest<AssistanceCancellationRequestTO>
			{
				ApiDefaultMediaType = _prestigeConfiguration.ApiDefaultMediaType,
				ApiPlatformChannel = _prestigeConfiguration.ApiPlatformChannel,
				JsonSerializerSettings = _prestigeConfiguration.DefaultJsonSerializerSettings,
				Data = assistanceCancellationRequestTO,
				Url = string.Format(_prestigeConfiguration.PrestigeBaseUrl + _prestigeConfiguration.PostCancelAssistanceRequestEndpoint)
			};

			var result = await _apiManagerService.PostAsync<AssistanceCancellationRequestTO, BasicResponse>(request);
			if (result.IsSuccess)
			{
				return result.Result;
			}
			else
			{
				return new BasicResponse();
			}

		}
	}
}
