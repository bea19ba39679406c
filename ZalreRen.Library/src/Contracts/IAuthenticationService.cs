/*
 * Account session contract: settable Account, UserName and Password sit beside async calls for
 * tokens, login, quick sign-in with a Device, credential recovery, confirmation email resending
 * and email change checks. RestoreCredentials is the only method with a synchronous void result.
 */
using System.Threading.Tasks;

using ZalreRen.Library.Dtos;

namespace ZalreRen.Library.Contracts
{
    public interface IAuthenticationService
    {
        Account Account { get; set; }

        string UserName { get; set; }

        string Password { get; set; }

        Task<AuthToken> Authenticate();

        Task<Account> RequestLogin();
        Task<Account> RequestLogin(string userName, string password);

        void RestoreCredentials(string userName, string password);

        Task<Account> RegisterQuickSignIn(string userName, string password, Device device);

        Task<BasicResponse> RegisterCredentialsRecovering(string userName);

        Task<AuthToken> Token();

        Task ResendConfirmationEmail(string userName);

        Task SendEmailChangeRequestConfirmation(string email);
        Task<bool> CheckEmailForChangeRequest(string email);
    }
}
