using ZalreRen.Library.Contracts;
using ZalreRen.Library.Dtos;
using ZalreRen.Library.Factories;
using ZalreRen.Library.Utils;
using Newtonsoft.Json;
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using ZalreRen.Library.Logging;

namespace ZalreRen.Library.Services
{
	/// <summary>
	/// Api Manager service. Implements <see cref="IApiManagerService" />
	/// </summary>
	public class ApiManagerService : IApiManagerService
	{
		private readonly ISerializer _serializer;
		private readonly IHttpClientFactory _httpClientFactory;
		private readonly IAuthenticationService _authenticationService;

		/// <summary>
		/// Initializes a new instance of the <see cref="ApiManagerService"/> class.
		/// </summary>
		/// <param name="serializer">The serializer.</param>
		/// <param name="httpClientFactory">The HTTP client factory.</param>
		/// <param name="authenticationService">The Authentication Service.</param>
		public ApiManagerService(ISerializer serializer, IHttpClientFactory httpClientFactory, IAuthenticationService authenticationService)
		{
			_serializer = serializer;
			_httpClientFactory = httpClientFactory;
			_authenticationService = authenticationService;
		}

		/// <summary>
		///     To pass a <see cref="HttpRequest{TInput}" />.
		/// </summary>
		/// <typeparam name="TOutput">Most of the time it is a string</typeparam>
		/// <param name="request">A full request containing headers, body, url.</param>
		/// <returns>A <see cref="Task" /> encapsulating a <see cref="ApiResponse{T}" />.</returns>
		public async Task<ApiResponse<TOutput>> GetAsync<TOutput>(HttpRequest<TOutput> request)
		{
			Log.Info($"Start GET - {request.Url}");

			// A new client is made per call; the headers set later are not shared between calls.
			using (var client = _httpClientFactory.Create())
			{
				try
				{
					await SetRequestHeaders(client, request);

					var requestMessage = new HttpRequestMessage
					{
						RequestUri = new Uri(request.Url)
					};

					// Sends through an explicit request message because GET has no body.
					var response = await client.SendAsync(requestMessage);

					var jsonResponse = await response.Content.ReadAsStringAsync();

					if (response.IsSuccessStatusCode)
						return new ApiResponse<TOutput>
						{
							IsSuccess = true,
							Result = _serializer.Deserialize<TOutput>(jsonResponse)
						};

					// A non-success status keeps the body text as the exception message, for
					// callers to read.
					return new ApiResponse<TOutput>
					{
						IsSuccess = false,
						Exception = new Exception(jsonResponse),
						StatusCode = (int)response.StatusCode
					};
				}
				catch (Exception exception)
				{
					Log.Error(GetType().Name, "Error on GET.", exception);
					// Transport and parse errors are reported as status 500, so they cannot be
					// told apart from a real server 500.
					return new ApiResponse<TOutput> { IsSuccess = false, Exception = exception, StatusCode = (int)HttpStatusCode.InternalServerError };
				}
				finally
				{
					Log.Info($"End GET - {request.Url}");
				}
			}
		}

		/// <summary>
		///     To pass a <see cref="HttpRequest{TInput}" />. Similar to
		///     <see cref="GetAsync{TOutput}(HttpRequest{TOutput})" />
		///     but this one consider the 'input' parameter as a body of the request.
		/// </summary>
		/// <typeparam name="TOutput">Most of the time it is a string</typeparam>
		/// <param name="request">A full request containing headers, body, url.</param>
		/// <returns>A <see cref="Task" /> encapsulating a <see cref="ApiResponse{T}" />.</returns>
		public async Task<ApiResponse<TOutput>> PostAsync<TInput, TOutput>(HttpRequest<TInput> request)
			where TInput : class
			where TOutput : class
		{
			Log.Info($"Start POST - {request.Url}");
			try
			{
				// Requests without Data are rejected here and end up as a failed response, not a
				// thrown exception.
				ValidateRequest(request);

				using (var client = _httpClientFactory.Create())
				{
					await SetRequestHeaders(client, request);

					_serializer.Serialize(request.Data, request.JsonSerializerSettings);

					var response = await client.PostAsync(
						request.Url,
						new StringContent(
							_serializer.Serialize(request.Data, request.JsonSerializerSettings),
							Encoding.UTF8,
							request.ApiDefaultMediaType));

					var jsonResponse = await response.Content.ReadAsStringAsync();
					var genericResult = _serializer.Deserialize<TOutput>(jsonResponse);

					// Success follows the HTTP status, as in PUT; an error body is still parsed into
					// Result and its text kept as the exception message.
					return new ApiResponse<TOutput> { IsSuccess = response.IsSuccessStatusCode, Result = genericResult,
						Exception = response.IsSuccessStatusCode ? null : new Exception(jsonResponse) };
				}
			}
			catch (Exception exception)
			{
				Log.Error(GetType().Name, "Error on POST.", exception);
				return new ApiResponse<TOutput> { IsSuccess = false, Exception = exception };
			}
			finally
			{
				Log.Info($"End POST - {request.Url}");
			}
		}

		/// <summary>
		/// Similar to: PostAsync(HttpRequest) but handles the error responses instead of
		/// launching exceptions
		/// </summary>
		/// <returns>The async.</returns>
		/// <param name="request">Request.</param>
		/// <typeparam name="TData">The <typeparamref name="TData"/> being sent.</typeparam>
		/// <typeparam name="TResponseData">The 1st type <typeparamref name="TResponseData"/>.</typeparam>
		public async Task<ApiResponse<TResponseData>> TryPostAsync<TData, TResponseData>(HttpRequest<TData> request)
			where TResponseData : class
			where TData : class
		{
			Log.Info($"Start POST - {request.Url}");
			try
			{
				ValidateRequest(request);

				using (var client = _httpClientFactory.Create())
				{
					await SetRequestHeaders(client, request);

					var response = await client.PostAsync(
						request.Url,
						new StringContent(
							_serializer.Serialize(request.Data, request.JsonSerializerSettings),
							Encoding.UTF8,
							request.ApiDefaultMediaType));

					var jsonResponse = await response.Content.ReadAsStringAsync();

					if (!response.IsSuccessStatusCode)
					{
						// Error bodies are expected to have the ApiResponse shape; if the body is
						// empty, Deserialize returns null and the next line throws, which the
						// catch turns into a plain failure.
						var errorResponse =
							JsonConvert.DeserializeObject<ApiResponse<TResponseData>>(jsonResponse);
						errorResponse.IsSuccess = false;
						errorResponse.StatusCode = (int)response.StatusCode;
						return errorResponse;
					}
					else
					{
						var genericResult = _serializer.Deserialize<TResponseData>(jsonResponse);
						return new ApiResponse<TResponseData> { IsSuccess = true, Result = genericResult };
					}
				}
			}
			catch (Exception exception)
			{
				Log.Error(GetType().Name, "Error on TryPost.", exception);
				return new ApiResponse<TResponseData>
				{
					IsSuccess = false,
					Exception = exception
				};
			}
			finally
			{
				Log.Info($"End POST - {request.Url}");
			}
		}

		/// <summary>
		/// Posts a multipart content, such as a photo.
		/// </summary>
		/// <typeparam name="TOutput">The output type.</typeparam>
		/// <typeparam name="TInput">The input type.</typeparam>
		/// <param name="request">The HTTP request.</param>
		/// <param name="content">The content.</param>
		/// <returns>The Api Response.</returns>
		public async Task<ApiResponse<TOutput>> PostPhotoAsync<TInput, TOutput>(HttpRequest<TInput> request, MultipartFormDataContent content)
			where TInput : class
			where TOutput : class
		{
			Log.Info($"Start POST - {request.Url}");

			try
			{
				ValidateRequest(request);

				using (var client = _httpClientFactory.Create())
				{
					await SetRequestHeaders(client, request);

					// The multipart content already carries its own Content-Type and boundary.
					var response = await client.PostAsync(request.Url, content);

					var jsonResponse = await response.Content.ReadAsStringAsync();

					var genericResult = _serializer.Deserialize<TOutput>(jsonResponse);

					// Here success follows the HTTP status, and the body is parsed even on error.
					return new ApiResponse<TOutput>
					{
						IsSuccess = response.IsSuccessStatusCode,
						Result = genericResult
					};
				}
			}
			catch (Exception exception)
			{
				Log.Error(GetType().Name, "Error Posting Photo.", exception);
				return new ApiResponse<TOutput> { IsSuccess = false, Exception = exception };
			}
			finally
			{
				Log.Info($"End POST - {request.Url}");
			}
		}

		/// <summary>
		///     To pass a <see cref="HttpRequest{TInput}" />.
		/// </summary>
		/// <typeparam name="TInput">The Input</typeparam>
		/// <typeparam name="TOutput">The Output</typeparam>
		/// <param name="request">A full request containing headers, body, url.</param>
		/// <returns>A <see cref="Task" /> encapsulating a <see cref="ApiResponse{T}" />.</returns>
		public async Task<ApiResponse<TOutput>> PutAsync<TInput, TOutput>(HttpRequest<TInput> request)
			where TInput : class
			where TOutput : class
		{
			Log.Info($"Start PUT - {request.Url}");
			try
			{
				ValidateRequest(request);

				using (var client = _httpClientFactory.Create())
				{
					await SetRequestHeaders(client, request);

					var response = await client.PutAsync(
						request.Url,
						new StringContent(
							_serializer.Serialize(request.Data, request.JsonSerializerSettings),
							Encoding.UTF8,
							request.ApiDefaultMediaType));

					var jsonResponse = await response.Content.ReadAsStringAsync();

					var genericResult = _serializer.Deserialize<TOutput>(jsonResponse);

					return new ApiResponse<TOutput>
					{
						IsSuccess = response.IsSuccessStatusCode,
						Result = genericResult
					};
				}
			}
			catch (Exception exception)
			{
				Log.Error(GetType().Name, "Error on PUT.", exception);
				return new ApiResponse<TOutput> { IsSuccess = false, Exception = exception };
			}
			finally
			{
				Log.Info($"End PUT - {request.Url}");
			}
		}

		/// <summary>
		///     To pass a <see cref="HttpRequest{TInput}" />.
		/// </summary>
		/// <typeparam name="TOutput">Most of the time it is a string</typeparam>
		/// <param name="request">A full request containing headers, body, url.</param>
		/// <returns>A <see cref="Task" /> encapsulating a <see cref="ApiResponse{T}" />.</returns>
		public async Task<ApiResponse<TOutput>> DeleteAsync<TOutput>(HttpRequest<TOutput> request)
		{
			try
			{
				Log.Info($"Start DELETE - {request.Url}");

				using (var client = _httpClientFactory.Create())
				{
					await SetRequestHeaders(client, request);

					// The response body is never read, so Result stays at its default value.
					var response = await client.DeleteAsync(request.Url);

					return new ApiResponse<TOutput>
					{
						IsSuccess = response.IsSuccessStatusCode
					};
				}
			}
			catch (Exception exception)
			{
				Log.Error(GetType().Name, "Error on Delete.", exception);
				return new ApiResponse<TOutput> { IsSuccess = false, Exception = exception };
			}
			finally
			{
				Log.Info($"End DELETE - {request.Url}");
			}
		}

		private void ValidateRequest<TInput>(HttpRequest<TInput> request)
			where TInput : class
		{
			// Checks Data, not the request itself, even though the exception names the request.
			if (request.Data == null) throw new ArgumentNullException(nameof(request));
		}

		/// <summary>
		///     To load fake api responses o mocking.
		/// </summary>
		/// <typeparam name="TOutput"></typeparam>
		/// <param name="resourceId">The path of the resource.</param>
		/// <returns>A <see cref="Task" /> encapsulating a <see cref="ApiResponse{T}" />.</returns>
		public Task<TOutput> GetFakeAsync<TOutput>(string resourceId)
		{
			// Looks up the resource in the assembly that holds CustomerService; an unknown id
			// returns a null stream, which makes the StreamReader throw.
			var dataStream = typeof(CustomerService).GetTypeInfo().Assembly.GetManifestResourceStream(resourceId);

			var dataJson = "";
			using (var sr = new System.IO.StreamReader(dataStream))
			{
				dataJson = sr.ReadToEnd();
			}

			return Task.FromResult(new ZalreRen.Library.Utils.JsonSerializer().Deserialize<TOutput>(dataJson));
		}

		private async Task SetRequestHeaders<TInput>(HttpClient client, HttpRequest<TInput> request)
		{
			// The headers are cleared first so nothing carries over when a client instance is
			// reused.
			client.DefaultRequestHeaders.Clear();
			client.DefaultRequestHeaders.TryAddWithoutValidation("Accept", request.ApiDefaultMediaType);
			// Content-Type is a content header; adding it without validation avoids the exception
			// that a checked add would throw.
			client.DefaultRequestHeaders.TryAddWithoutValidation("Content-Type", request.ApiDefaultMediaType);
			client.DefaultRequestHeaders.TryAddWithoutValidation("Channel", request.ApiPlatformChannel);
			// Token() is awaited twice, so the token can be fetched twice; if it is empty, the
			// header is sent as "Bearer " with nothing after it.
			client.DefaultRequestHeaders.TryAddWithoutValidation("Authorization", $"Bearer {(!string.IsNullOrEmpty((await _authenticationService?.Token()).AccessToken) ? (await _authenticationService?.Token()).AccessToken : string.Empty)}");
		}
	}
}
