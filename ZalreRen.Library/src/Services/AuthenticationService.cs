/*
 * Keeps the session state: the current token, the logged-in Account, and a stored user name and
 * password. Authenticate fetches a token through IAuthProvider, and Token renews it when it nears
 * expiry. The login, sign-in, recovery and email methods forward to ILoginService and read
 * AuthToken.AccessToken directly, so a token must be obtained first. Login and quick sign-in store
 * the returned Account, whose CustomerId the email-change methods then need.
 */
using ZalreRen.Library.Contracts;
using ZalreRen.Library.Dtos;
using ZalreRen.Library.Utils;
using System;
using System.Threading.Tasks;

namespace ZalreRen.Library.Services
{
	public class AuthenticationService : IAuthenticationService
	{
		private readonly IAuthProvider _authProvider;
		private readonly ILoginService _loginService;

		public AuthToken AuthToken { get; set; }

		public Account Account { get; set; }

		public string UserName { get; set; }

		public string Password { get; set; }

		public AuthenticationService(IAuthProvider authProvider,
			ILoginService loginService)
		{
			_authProvider = authProvider;
			_loginService = loginService;
		}

		public async Task<AuthToken> Authenticate()
		{
			var authData = new AuthData
			{
				GrantType = "password",
				Username = "<api-username>",
				Password = "<api-password>",
				ClientId = "<client-id>"

			};
			var result = await _authProvider.Authenticate(authData);
			AuthToken = result;
			// The result is stored before CreationDate is set, so AuthToken and the returned value
			// are the same object, and it carries the timestamp in local time.
			AuthToken.CreationDate = DateTime.Now;
			return result;
		}

		public async Task<Account> RequestLogin()
		{
			// Uses the UserName and Password properties, which RestoreCredentials sets; if they
			// were never set, they go out as null.
			var login = new Login
			{
				Email = UserName,
				Credentials = Password
			};
			// AuthToken is read as-is rather than through Token(), so an expired token is not
			// renewed here, and a null AuthToken throws NullReferenceException.
			var result = await _loginService.RequestLogin(login, AuthToken.AccessToken);
			Account = result;
			return result;
		}

		public async Task<Account> RequestLogin(string userName, string password)
		{
			var login = new Login
			{
				Email = userName,
				Credentials = password
			};
			var result = await _loginService.RequestLogin(login, AuthToken.AccessToken);
			Account = result;
			return result;
		}

		public async Task ResendConfirmationEmail(string userName)
		{
			await _loginService.RequestConfirmationEmail(userName, AuthToken.AccessToken);
		}

		public void RestoreCredentials(string userName, string password)
		{
			UserName = userName;
			Password = password;
		}

		public async Task<Account> RegisterQuickSignIn(string userName, string password, Device device)
		{
			var quickSignIn = new QuickSignIn
			{
				Email = userName,
				Credentials = password,
				Device = device
			};

			var result = await _loginService.PostRegistrationQuickSignInAsync(quickSignIn, AuthToken.AccessToken);
			Account = result;
			return result;
		}

		public async Task<BasicResponse> RegisterCredentialsRecovering(string userName)
		{
			var email = new Email
			{
				TheEmail = userName
			};

			return await _loginService.PostRegistrationCredentialsRecovering(email, AuthToken.AccessToken);
		}

		public async Task<AuthToken> Token()
		{
			// ExpiresIn is treated as a Unix timestamp in seconds, not a duration. With no token
			// yet, the epoch stands in for the expiry, so the first call authenticates.
			var expiry = DateTimeUtils.FromUnixTimeSeconds(AuthToken?.ExpiresIn ?? 0);
			var currentDate = DateTime.UtcNow;
			// Renews from five minutes before the expiry, so no request goes out with a token
			// that lapses on the way.
			if (expiry <= currentDate.AddMinutes(5))
			{
				await Authenticate();
				return AuthToken;
			}
			else
			{
				return AuthToken;
			}
		}

		public async Task SendEmailChangeRequestConfirmation(string email)
		{
			// Account must already be set by a login or quick sign-in, since its CustomerId
			// identifies who is changing email.
			await _loginService.SendEmailChangeRequestConfirmation(Account.CustomerId, email, AuthToken.AccessToken);
		}

		public async Task<bool> CheckEmailForChangeRequest(string email)
		{
			return await _loginService.CheckEmailForChangeRequest(Account.CustomerId, email, AuthToken.AccessToken);
		}
	}
}
