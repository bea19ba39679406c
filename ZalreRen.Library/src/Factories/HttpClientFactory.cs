/*
 * Produces a new HttpClient on each Create call. Constructing the factory first sets process-wide
 * ServicePointManager state for TLS and certificate checks.
 */
using System.Diagnostics.CodeAnalysis;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;

namespace ZalreRen.Library.Factories
{
    [ExcludeFromCodeCoverage]
    public class HttpClientFactory : IHttpClientFactory
    {
        public HttpClientFactory()
        {
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            // Adds a handler that accepts a server certificate only when the TLS check reported no
            // policy errors.
            ServicePointManager.ServerCertificateValidationCallback += (sender, cert, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None;
        }

        public HttpClient Create()
        {
            return new HttpClient();
        }
    }
}
