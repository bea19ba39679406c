namespace ZalreRen.Library.Dtos
{
    /// <summary>
    /// Http request settings and body
    /// </summary>
    public class HttpRequest<TInput>
    {
        /// <summary>
        /// Gets or sets the Url.
        /// </summary>
        /// <value>The Url.</value>
        public string Url { get; set; }

        /// <summary>
        /// Gets or sets the data.
        /// </summary>
        /// <value>The data.</value>
        public TInput Data { get; set; }

        /// <summary>
        /// Gets or sets the request username.
        /// </summary>
        /// <value>The request username.</value>
        public string RequestUsername { get; set; }

        /// <summary>
        /// Gets or sets the request password.
        /// </summary>
        /// <value>The request password.</value>
        public string RequestPassword { get; set; }

        /// <summary>
        /// Gets or sets the api default media type.
        /// </summary>
        /// <value>The api default media type.</value>
        public string ApiDefaultMediaType { get; set; }

        /// <summary>
        /// Gets or sets the api platform channel.
        /// </summary>
        /// <value>The api platform channel.</value>
        public string ApiPlatformChannel { get; set; }

        /// <summary>
        /// Gets or sets the json serializer settings.
        /// </summary>
        /// <value>The json serializer settings.</value>
        public object JsonSerializerSettings { get; set; }

        /// <summary>
        /// Gets or sets the api gateway token.
        /// </summary>
        /// <value>The api gateway token.</value>
        public string ApiGatewayToken { get; set; }
    }
}
