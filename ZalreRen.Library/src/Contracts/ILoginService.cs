/*
 * Login contract in which most calls take an explicit accessToken string rather than holding one:
 * login, quick sign-in, credential recovery by Email, confirmation email, and email change for a
 * customer id. PostLoginAsync and PostAsync work at request level and return an ApiResponse;
 * PostAsync has the same shape as IApiManagerService.PostAsync.
 */
using System.Net.Http;
using System.Threading.Tasks;

using ZalreRen.Library.Dtos;


namespace ZalreRen.Library.Contracts
{
    public interface ILoginService
    {
        Task<Account> RequestLogin(Login login, string accessToken);

        Task<Account> PostRegistrationQuickSignInAsync(QuickSignIn quickSignIn, string accessToken);
        
        Task<ApiResponse<TOutput>> PostLoginAsync<TOutput>(HttpRequest<Login> request, Login login)
           where TOutput : class;

        Task<ApiResponse<TOutput>> PostAsync<TInput, TOutput>(HttpRequest<TInput> request) 
            where TInput : class 
            where TOutput : class;

        Task<BasicResponse> PostRegistrationCredentialsRecovering(Email email, string accessToken);

        Task RequestConfirmationEmail(string email, string accessToken);

        /// <summary>
        /// Unlike the IAuthenticationService call of the same name, this takes the customer id and
        /// access token as well as the email.
        /// </summary>
        Task SendEmailChangeRequestConfirmation(string customerId, string email, string accessToken);

        Task<bool> CheckEmailForChangeRequest(string customerId, string email, string accessToken);
    }
}
