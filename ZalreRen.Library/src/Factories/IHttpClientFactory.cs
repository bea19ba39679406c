/*
 * Hides HttpClient construction so callers obtain clients through Create.
 */
using System.Net.Http;

namespace ZalreRen.Library.Factories
{
    public interface IHttpClientFactory
    {
        HttpClient Create();
    }
}
