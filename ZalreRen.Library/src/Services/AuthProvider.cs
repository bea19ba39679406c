/*
 * Obtains an access token by posting password-grant form fields to the configured auth endpoint
 * and deserializing the reply into the requested type. Authenticate packs configuration values and
 * the caller's AuthData into an HttpRequest. PostAuthAsync then takes the URL from that request
 * but builds the form body from the AuthData argument. Errors are logged and reported through
 * ApiResponse instead of being thrown.
 */
using ZalreRen.Library.Configuration;
using ZalreRen.Library.Contracts;
using ZalreRen.Library.Dtos;
using ZalreRen.Library.Logging;
using ZalreRen.Library.Utils;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using ZalreRen.Library.Factories;

namespace ZalreRen.Library.Services
{
	public class AuthProvider : IAuthProvider
	{
		private readonly IPrestigeConfiguration _prestigeConfiguration;
		private readonly ISerializer _serializer;
		private readonly IHttpClientFactory _httpClientFactory;

		public AuthProvider(IPrestigeConfiguration prestigeConfiguration,
			ISerializer serializer, IHttpClientFactory httpClientFactory)
		{
			_prestigeConfiguration = prestigeConfiguration;
			_serializer = serializer;
			_httpClientFactory = httpClientFactory;
		}

		public async Task<AuthToken> Authenticate(AuthData authData)
		{
			var request = new HttpRequest<AuthData>
			{
				RequestUsername = _prestigeConfiguration.ApiRequestUserName,
				RequestPassword = _prestigeConfiguration.ApiRequestPass,
				ApiDefaultMediaType =  _prestigeConfiguration.ApiDefaultMediaType,
				ApiPlatformChannel = _prestigeConfiguration.ApiPlatformChannel,
				Url = _prestigeConfiguration.AuthEndpointUrl,
				Data = authData,
				JsonSerializerSettings = _prestigeConfiguration.DefaultJsonSerializerSettings
			};

			var result = await PostAuthAsync<AuthToken>(request, authData);

			return result.Result;
		}

		public async Task<ApiResponse<TOutput>> PostAuthAsync<TOutput>(HttpRequest<AuthData> request, AuthData authData)
			where TOutput : class
		{
			try
			{
				// Each call creates its own client, and the using block disposes it once the reply
				// has been read.
				using (var client = _httpClientFactory.Create())
				{
					SetRequestHeaders(client, request);					

					HttpResponseMessage response = await client.PostAsync(request.Url, new FormUrlEncodedContent(new Dictionary<string, string>
					{
						{ "grant_type", authData.GrantType },
						{ "username", authData.Username },
						{ "password", authData.Password },
						{ "client_id" , authData.ClientId }
					}));

					var content = await response.Content.ReadAsStringAsync();

					// IsSuccess is set to true whenever no exception occurs, because the HTTP
					// status code isn't checked; an error body is therefore also deserialized as
					// TOutput.
					var contentResponse = _serializer.Deserialize<TOutput>(content);

					return new ApiResponse<TOutput>
					{
						IsSuccess = true,
						Result = contentResponse
					};
				}
			}
			catch (Exception ex)
			{
				// The exception is logged and returned inside the response rather than rethrown;
				// Authenticate then hands back only Result, which this branch leaves unset.
				Log.Error(GetType().Name, "Error on Post Auth.", ex, false);
				return new ApiResponse<TOutput>
				{
					IsSuccess = false,
					Exception = ex
				};
			}
		}

		private void SetRequestHeaders<TInput>(HttpClient client, HttpRequest<TInput> request)
		{
			// Clears the client's default headers first, so only the header added here is set; the
			// request argument is not read.
			client.DefaultRequestHeaders.Clear();
			client.DefaultRequestHeaders.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
		}
	}
}
