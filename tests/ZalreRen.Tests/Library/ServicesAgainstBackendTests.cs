/*
 * Drives the library's services, taken from the static Backend.Get<T>() container, against a local
 * backend: token caching and renewal, failed GET and POST results, and login. xUnit passes the
 * shared Backend fixture to the constructor, and the "Backend" collection keeps these tests from
 * running in parallel. Each test calls Authenticate before making API calls.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Xunit;
using ZalreRen.Library.Configuration;
using ZalreRen.Library.Contracts;
using ZalreRen.Library.Dtos;
using ZalreRen.Library.Services;
using ZalreRen.Library.Utils;

namespace ZalreRen.Tests.Library
{
    /// <summary>
    /// The library's rules that the jobs rest on, through its services as the app's container
    /// joins them, against the backend stand-in.
    /// </summary>
    [Collection("Backend")]
    public class ServicesAgainstBackendTests
    {
        /// <summary>
        /// Instance fixture, used only to create accounts; services are resolved statically.
        /// </summary>
        private readonly Backend _backend;

        public ServicesAgainstBackendTests(Backend backend)
        {
            _backend = backend;
        }

        [Fact]
        public async Task Token_is_fetched_once_and_renewed_when_it_expires()
        {
            // Cast to the concrete type to reach AuthToken, which the interface does not expose.
            var authentication = (AuthenticationService)Backend.Get<IAuthenticationService>();
            await authentication.Authenticate();
            var first = (await authentication.Token()).AccessToken;
            // A second call returns the same access token, so the token is cached rather than
            // fetched again.
            Assert.Equal(first, (await authentication.Token()).AccessToken);

            // Setting the expiry one minute in the past, in Unix seconds, forces the next Token()
            // call to fetch a new token.
            authentication.AuthToken.ExpiresIn = DateTime.UtcNow.AddMinutes(-1).ToUnixTimeSeconds();
            var renewed = (await authentication.Token()).AccessToken;
            Assert.NotEqual(first, renewed);

            // Confirms that calls still authenticate after the renewal.
            var models = await Backend.Get<IVehicleModelsService>().GetVehicleModelsAsync();
            Assert.NotEmpty(models);
        }

        [Fact]
        public async Task A_failed_get_keeps_the_status_and_the_body()
        {
            var configuration = Backend.Get<IPrestigeConfiguration>();
            await Backend.Get<IAuthenticationService>().Authenticate();
            // "cus-none" fills the placeholder in the customer endpoint, giving an id the server
            // does not know.
            var response = await Backend.Get<IApiManagerService>().GetAsync(new HttpRequest<Customer>
            {
                ApiDefaultMediaType = configuration.ApiDefaultMediaType,
                ApiPlatformChannel = configuration.ApiPlatformChannel,
                Url = string.Format(configuration.PrestigeBaseUrl + configuration.GetCustomerEndpoint, "cus-none"),
            });

            // A failed GET keeps the HTTP status, and the exception message keeps the response
            // body, which echoes the id.
            Assert.False(response.IsSuccess);
            Assert.Equal(404, response.StatusCode);
            Assert.Contains("cus-none", response.Exception.Message);
        }

        [Fact]
        public async Task A_post_answered_with_an_error_status_is_a_failure_that_keeps_the_body()
        {
            var configuration = Backend.Get<IPrestigeConfiguration>();
            await Backend.Get<IAuthenticationService>().Authenticate();
            var request = new HttpRequest<Email>
            {
                ApiDefaultMediaType = configuration.ApiDefaultMediaType,
                ApiPlatformChannel = configuration.ApiPlatformChannel,
                Data = new Email { TheEmail = "nadie@example.com" },
                JsonSerializerSettings = configuration.DefaultJsonSerializerSettings,
                Url = configuration.PrestigeBaseUrl + "/api/registration/none",
            };

            // The same request goes through both the API manager and LoginService's own PostAsync.
            // Each must report failure yet still parse the error body into Result, with exactly
            // one message.
            var posted = await Backend.Get<IApiManagerService>().PostAsync<Email, BasicResponse>(request);
            var loginPosted = await ((LoginService)Backend.Get<ILoginService>()).PostAsync<Email, BasicResponse>(request);

            Assert.False(posted.IsSuccess);
            Assert.Contains("Ruta no encontrada", posted.Result.Messages.Single());
            Assert.False(loginPosted.IsSuccess);
            Assert.Contains("Ruta no encontrada", loginPosted.Result.Messages.Single());
        }

        [Fact]
        public async Task Login_with_a_wrong_password_gives_the_servers_message()
        {
            var email = await _backend.NewActiveAccount("secreta1");
            var authentication = Backend.Get<IAuthenticationService>();

            // A wrong password does not throw; the server's message comes back in Messages.
            var refused = await authentication.RequestLogin(email, "otra-clave");
            Assert.Contains("Usuario o contraseña incorrectos.", refused.Messages);

            var account = await authentication.RequestLogin(email, "secreta1");
            // On success Messages is null and CustomerId is set.
            Assert.Null(account.Messages);
            Assert.False(string.IsNullOrEmpty(account.CustomerId));
        }
    }
}
