/*
 * HTTP contract in which each request goes in as an HttpRequest typed by its body and comes back
 * as an ApiResponse of the result type. GetAsync and DeleteAsync use one type parameter for both.
 * The post, put and photo calls keep input and output apart and require both to be classes.
 */
using System.Net.Http;
using System.Threading.Tasks;

using ZalreRen.Library.Dtos;

namespace ZalreRen.Library.Contracts
{
    public interface IApiManagerService
    {
        Task<ApiResponse<TOutput>> GetAsync<TOutput>(HttpRequest<TOutput> request);
        /// <summary>
        /// Callers check ApiResponse.IsSuccess. The analytics component turns a failed response
        /// into a thrown Exception.
        /// </summary>
        Task<ApiResponse<TOutput>> PostAsync<TInput, TOutput>(HttpRequest<TInput> request) where TInput : class where TOutput : class;
        Task<ApiResponse<TResponseData>> TryPostAsync<TData, TResponseData>(HttpRequest<TData> request)
           where TData : class
           where TResponseData : class;
        Task<ApiResponse<TOutput>> PostPhotoAsync<TInput, TOutput>(HttpRequest<TInput> request, MultipartFormDataContent content) where TInput : class where TOutput : class;
        Task<ApiResponse<TOutput>> PutAsync<TInput, TOutput>(HttpRequest<TInput> request) where TInput : class where TOutput : class;
        Task<ApiResponse<TOutput>> DeleteAsync<TOutput>(HttpRequest<TOutput> request);
        /// <summary>
        /// Takes only a resource id and returns TOutput without an ApiResponse wrapper.
        /// </summary>
        Task<TOutput> GetFakeAsync<TOutput>(string resourceId);
    }
}
