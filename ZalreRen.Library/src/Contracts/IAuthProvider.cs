/*
 * Turns AuthData into an AuthToken, or posts an AuthData request and returns a typed ApiResponse.
 */
using ZalreRen.Library.Dtos;
using System.Threading.Tasks;

namespace ZalreRen.Library.Contracts
{
    public interface IAuthProvider
    {
        Task<AuthToken> Authenticate(AuthData authData);

        Task<ApiResponse<TOutput>> PostAuthAsync<TOutput>(HttpRequest<AuthData> request, AuthData authData) 
            where TOutput : class;
    }
}
