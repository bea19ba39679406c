/*
 * Posts account requests (login, quick sign-in, credential recovery, confirmation mails and
 * email-change mails) to URLs built from the configured base URL plus a per-call endpoint path.
 * Each public method first stores the caller's token in AccessToken, builds an HttpRequest, and
 * hands it to PostAsync or PostLoginAsync. Those helpers create a client, apply headers through
 * SetRequestHeaders, serialize the body and deserialize the reply into an ApiResponse. Exceptions
 * inside the helpers are caught, logged and returned as IsSuccess false with the exception
 * attached.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using ZalreRen.Library.Configuration;
using ZalreRen.Library.Contracts;
using ZalreRen.Library.Dtos;
using ZalreRen.Library.Factories;
using ZalreRen.Library.Logging;
using ZalreRen.Library.Utils;

namespace ZalreRen.Library.Services
{
    public class LoginService : ILoginService
    {
        /// <summary>
        /// Shared per-instance state, set by each public method and read later by
        /// SetRequestHeaders. The token must be stored before a post helper runs, and the bearer
        /// header uses whichever value was stored last.
        /// </summary>
        public string AccessToken { get; set; }

        readonly IPrestigeConfiguration _prestigeConfiguration;
        readonly ISerializer _serializer;
        readonly IHttpClientFactory _httpClientFactory;

        public LoginService(IPrestigeConfiguration prestigeConfiguration, ISerializer serializer, IHttpClientFactory httpClientFactory)
        {
            _prestigeConfiguration = prestigeConfiguration;
            _serializer = serializer;
            _httpClientFactory = httpClientFactory;
        }

        /// <summary>
        /// Returns only the body, and IsSuccess and Exception are dropped. The caller gets null
        /// after a caught exception, or the error body parsed as Account when the server answers
        /// with a failure status.
        /// </summary>
        public async Task<Account> PostRegistrationQuickSignInAsync(QuickSignIn quickSignIn, string accessToken)
        {
            AccessToken = accessToken;
            var httpRequest = new HttpRequest<QuickSignIn>
            {
                ApiDefaultMediaType = _prestigeConfiguration.ApiDefaultMediaType,
                ApiPlatformChannel = _prestigeConfiguration.ApiPlatformChannel,
                JsonSerializerSettings = _prestigeConfiguration.DefaultJsonSerializerSettings,
                Data = quickSignIn,
                Url = _prestigeConfiguration.PrestigeBaseUrl + _prestigeConfiguration.PostRegistrationQuickSignInEndpoint
            };
            var result = await PostAsync<QuickSignIn, Account>(httpRequest);
            return result.Result;
        }

        /// <summary>
        /// Follows the same flow as the quick sign-in call. It returns the parsed BasicResponse
        /// body, or null after a caught exception.
        /// </summary>
        public async Task<BasicResponse> PostRegistrationCredentialsRecovering(Email email, string accessToken)
        {
            AccessToken = accessToken;
            var httpRequest = new HttpRequest<Email>
            {
                ApiDefaultMediaType = _prestigeConfiguration.ApiDefaultMediaType,
                ApiPlatformChannel = _prestigeConfiguration.ApiPlatformChannel,
                JsonSerializerSettings = _prestigeConfiguration.DefaultJsonSerializerSettings,
                Data = email,
                Url = _prestigeConfiguration.PrestigeBaseUrl + _prestigeConfiguration.PostRegistrationCredentialsRecoveringEndpoint
            };
            var result = await PostAsync<Email, BasicResponse>(httpRequest);
            return result.Result;
        }

        /// <summary>
        /// Routes through PostLoginAsync, which performs the same steps as PostAsync and differs
        /// only in its log message.
        /// </summary>
        public async Task<Account> RequestLogin(Login login, string accessToken)
        {
           AccessToken = accessToken;
            var httpRequest = new HttpRequest<Login>
            {
                ApiDefaultMediaType = _prestigeConfiguration.ApiDefaultMediaType,
                ApiPlatformChannel = _prestigeConfiguration.ApiPlatformChannel,
                Url = _prestigeConfiguration.PrestigeBaseUrl + _prestigeConfiguration.PostAccountLoginEndpoint,
                Data = login,
                JsonSerializerSettings = _prestigeConfiguration.DefaultJsonSerializerSettings
            };
            var result = await PostLoginAsync<Account>(httpRequest, login);
            return result.Result;
        }

        /// <summary>
        /// The reply is discarded, so a failed send is visible only through the error log, not to
        /// the caller.
        /// </summary>
        public async Task RequestConfirmationEmail(string email, string accessToken)
        {
            AccessToken = accessToken;
            var httpRequest = new HttpRequest<ResendConfirmationRequest>
            {
                ApiDefaultMediaType = _prestigeConfiguration.ApiDefaultMediaType,
                ApiPlatformChannel = _prestigeConfiguration.ApiPlatformChannel,
                Url = _prestigeConfiguration.PrestigeBaseUrl + _prestigeConfiguration.ResendConfirmationEmail,
                Data = new ResendConfirmationRequest
                {
                    Email = email
                },
                JsonSerializerSettings = _prestigeConfiguration.DefaultJsonSerializerSettings
            };
            await PostAsync<ResendConfirmationRequest, object>(httpRequest);
        }

        /// <summary>
        /// As in RequestConfirmationEmail, any failure is only logged. The request body pairs the
        /// customer id with the new address.
        /// </summary>
        public async Task SendEmailChangeRequestConfirmation(string customerId, string email, string accessToken)
        {
            AccessToken = accessToken;
            var httpRequest = new HttpRequest<EmailChangeRequest>
            {
                ApiDefaultMediaType = _prestigeConfiguration.ApiDefaultMediaType,
                ApiPlatformChannel = _prestigeConfiguration.ApiPlatformChannel,
                Url = _prestigeConfiguration.PrestigeBaseUrl + _prestigeConfiguration.SendEmailChangeRequestConfirmation,
                Data = new EmailChangeRequest
                {
                    CustomerId = customerId,
                    Email = email
                },
                JsonSerializerSettings = _prestigeConfiguration.DefaultJsonSerializerSettings
            };
            await PostAsync<EmailChangeRequest, object>(httpRequest);
        }

        public async Task<bool> CheckEmailForChangeRequest(string customerId, string email, string accessToken)
        {
            AccessToken = accessToken;
            var httpRequest = new HttpRequest<EmailChangeRequest>
            {
                ApiDefaultMediaType = _prestigeConfiguration.ApiDefaultMediaType,
                ApiPlatformChannel = _prestigeConfiguration.ApiPlatformChannel,
                Url = _prestigeConfiguration.PrestigeBaseUrl + _prestigeConfiguration.CheckEmailForChangeRequest,
                Data = new EmailChangeRequest
                {
                    CustomerId = customerId,
                    Email = email
                },
                JsonSerializerSettings = _prestigeConfiguration.DefaultJsonSerializerSettings
            };
            // IsSuccess is tested first, so after a caught exception, where Result is null,
            // ToString is never reached.
            var response = await PostAsync<EmailChangeRequest, object>(httpRequest);
            // True only when no exception occurred and the body's text parses as true.
            return response.IsSuccess && bool.TryParse(response.Result.ToString(), out bool result) && result;
        }

        /// <summary>
        /// IsSuccess follows the HTTP status; an error response's body is still parsed into Result.
        /// </summary>
        public async Task<ApiResponse<TOutput>> PostAsync<TInput, TOutput>(HttpRequest<TInput> request)
            where TInput : class where TOutput : class
        {
            try
            {
                // A fresh client comes from the factory for each post and is disposed when the
                // using block ends.
                using (var client = _httpClientFactory.Create())
                {
                    // Headers go on the client's default headers, so they must be applied before
                    // PostAsync sends.
                    SetRequestHeaders(client, request);
                    // The body is serialized with the request's own JsonSerializerSettings and
                    // sent as UTF-8, with ApiDefaultMediaType as its content type.
                    var result = await client.PostAsync(request.Url, new StringContent(_serializer.Serialize(request.Data, request.JsonSerializerSettings), Encoding.UTF8, request.ApiDefaultMediaType));
                    var content = await result.Content.ReadAsStringAsync();
                    // Deserialization runs whatever the status code. If the serializer throws on
                    // an error body, the call is reported through the catch rather than as a
                    // failed status.
                    var deserializedContent = _serializer.Deserialize<TOutput>(content);
                    return new ApiResponse<TOutput> { IsSuccess = result.IsSuccessStatusCode, Result = deserializedContent };
                }
            }
            catch (Exception ex)
            {
                // Every exception is caught and returned in Exception. Network,
                // serialization and deserialization errors all surface the same way.
                Log.Error(GetType().Name, "Error on Post Login.", ex);
                // Result stays at its default, null, on this path.
                return new ApiResponse<TOutput>
                { IsSuccess = false, Exception = ex };
            }
        }

        public async Task<ApiResponse<TOutput>> PostLoginAsync<TOutput>(HttpRequest<Login> request, Login login)
            where TOutput : class
        {
            try
            {
                using (var client = _httpClientFactory.Create())
                {
                    SetRequestHeaders(client, request);
                    var result = await client.PostAsync(request.Url, new StringContent(_serializer.Serialize(request.Data, request.JsonSerializerSettings), Encoding.UTF8, request.ApiDefaultMediaType));
                    var content = await result.Content.ReadAsStringAsync();
                    var deserializedContent = _serializer.Deserialize<TOutput>(content);
                    return new ApiResponse<TOutput> { IsSuccess = result.IsSuccessStatusCode, Result = deserializedContent };
                }
            }
            catch (Exception ex)
            {
                Log.Error(GetType().Name, "Error on Http Post Login.", ex);
                return new ApiResponse<TOutput>
                { IsSuccess = false, Exception = ex };
            }
        }

        /// <summary>
        /// Clears the client's default headers, then adds Content-Type and a bearer Authorization
        /// value built from AccessToken. For example, a null AccessToken yields the value "Bearer
        /// ".
        /// </summary>
        void SetRequestHeaders<TInput>(HttpClient client, HttpRequest<TInput> request)
        {
            client.DefaultRequestHeaders.Clear();
            client.DefaultRequestHeaders.TryAddWithoutValidation("Content-Type", "application/json");
            client.DefaultRequestHeaders.TryAddWithoutValidation("Authorization", $"Bearer {AccessToken}");
        }
    }
}
