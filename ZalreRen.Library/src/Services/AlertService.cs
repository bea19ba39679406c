using ZalreRen.Library.Configuration;
using ZalreRen.Library.Contracts;
using ZalreRen.Library.Dtos;
using System.Collections.Generic;
using System.Threading.Tasks;
using ZalreRen.Library.Validators;

namespace ZalreRen.Library.Services
{
	/// <summary>
	/// Alert business service. Implements <see cref="IAlertsService" />
	/// </summary>
	/// <seealso cref="IAlertsService" />
	public class AlertService : IAlertsService
	{
		#region props
		private readonly IPrestigeConfiguration _prestigeConfiguration;
		private readonly IApiManagerService _apiManagerService;

		/// <summary>
		/// Gets or sets the alerts.
		/// </summary>
		/// <value>
		/// The alerts.
		/// </value>
		public List<Alert> Alerts { get; set; } = new List<Alert>();
		#endregion

		#region constructors
		public AlertService(IPrestigeConfiguration prestigeConfiguration, IApiManagerService apiManagerService)
		{
			_prestigeConfiguration = prestigeConfiguration;
			_apiManagerService = apiManagerService;
		}
		#endregion

		#region methods
		/// <summary>
		/// Gets the Alerts asynchronous.
		/// </summary>
		/// <returns></returns>
		public async Task<List<Alert>> GetAlertsAsync()
		{
			// Every call builds a new request from the configuration, so changes to the base URL
			// take effect on the next fetch.
			var request = new HttpRequest<List<Alert>>
			{
				ApiDefaultMediaType = _prestigeConfiguration.ApiDefaultMediaType,
				ApiPlatformChannel = _prestigeConfiguration.ApiPlatformChannel,
				JsonSerializerSettings = _prestigeConfiguration.DefaultJsonSerializerSettings,
				Url = _prestigeConfiguration.PrestigeBaseUrl + _prestigeConfiguration.GetAlertsEndpoint,
			};

			var response = await _apiManagerService.GetAsync<List<Alert>>(request);

			// A failed call keeps the alerts already known.
			if (response.IsSuccess)
				Alerts = response.Result;

			return response.Result;
		}
		#endregion
	}
}
