/*
 * Reads and updates chat data for the logged-in user through IApiManagerService. Each request URL
 * is built with string.Format and a query string carrying the account's CustomerId and a token
 * from IAuthenticationService.Token(). That call renews the token when it nears expiry, and
 * Account must be set before any of these calls. The upload method assembles a multipart form
 * holding a JPEG and message fields, while GetChatUsers passes a resource name to GetFakeAsync
 * instead of calling an endpoint.
 */
using ZalreRen.Library.Configuration;
using ZalreRen.Library.Contracts;
using ZalreRen.Library.Dtos;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace ZalreRen.Library.Services
{
	public class ChatService : IChatService
	{
		private readonly IPrestigeConfiguration _prestigeConfiguration;

		private readonly IApiManagerService _apiManagerService;
		private readonly IAuthenticationService _authenticationService;

		public ChatService(IPrestigeConfiguration prestigeConfiguration,
			IApiManagerService apiManagerService, IAuthenticationService authenticationService)
		{
			_prestigeConfiguration = prestigeConfiguration;
			_apiManagerService = apiManagerService;
			_authenticationService = authenticationService;
		}

		public async Task<List<RoomActivity>> GetChatRoomActivitiesAsync()
		{
			var request = new HttpRequest<List<RoomActivity>>
			{
				ApiDefaultMediaType = _prestigeConfiguration.ApiDefaultMediaType,
				ApiPlatformChannel = _prestigeConfiguration.ApiPlatformChannel,				
				JsonSerializerSettings = _prestigeConfiguration.DefaultJsonSerializerSettings,
				Url = string.Format("{0}{1}?userId={2}&dealer=false&token={3}", 
					_prestigeConfiguration.PrestigeBaseUrl, 
					_prestigeConfiguration.GetChatRoomActivitiesEndpoint, 
					_authenticationService.Account.CustomerId, 
					(await _authenticationService.Token()).AccessToken)
			};

			var result = await _apiManagerService.GetAsync<List<RoomActivity>>(request);
			
			return result.Result;
		}
		
		public async Task<ChatFilePath> PostChatFileUploadAsync(byte[] image, ChatFileUpload chatFileUpload)
		{			
			// A fixed boundary separates the multipart sections, and its text must not occur
			// inside any part's data.
			var _boundary = "---8d0f01e6b3b5dafaaadaad";
			
			var content = new MultipartFormDataContent(_boundary);

			var imageContent = new ByteArrayContent(image);
			imageContent.Headers.ContentType = MediaTypeHeaderValue.Parse("image/jpeg");
			// The disposition is set by hand, naming the form field sampleFile, so the part is
			// added below without a separate name argument.
			imageContent.Headers.ContentDisposition = new ContentDispositionHeaderValue("form-data")
			{
				Name = "sampleFile",
				FileName = "ValviviaPerfil" + System.DateTime.Now.ToString() + ".jpg"
			};
			content.Add(imageContent);			
			// Each field is sent as text under its own form name, and a null field makes
			// StringContent throw ArgumentNullException; timestamp is converted with ToString, so
			// its format follows that type's default.
			content.Add(new StringContent(chatFileUpload.user_name), "user_name");
			content.Add(new StringContent(chatFileUpload.user_id), "user_id");
			content.Add(new StringContent(chatFileUpload.room), "room");
			content.Add(new StringContent(chatFileUpload.type), "type");
			content.Add(new StringContent(chatFileUpload.msg), "msg");
			content.Add(new StringContent(chatFileUpload.timestamp.ToString()), "timestamp");

			var request = new HttpRequest<MultipartFormDataContent>
			{
				ApiDefaultMediaType = _prestigeConfiguration.ApiDefaultMediaType,
				ApiPlatformChannel = _prestigeConfiguration.ApiPlatformChannel,
				JsonSerializerSettings = _prestigeConfiguration.DefaultJsonSerializerSettings,
				Data = content,
				Url = string.Format("{0}{1}?&token={2}", _prestigeConfiguration.PrestigeBaseUrl, _prestigeConfiguration.PostChatFileUploadEndpoint, (await _authenticationService.Token()).AccessToken)
			};

			var result = await _apiManagerService.PostPhotoAsync<MultipartFormDataContent, ChatFilePath>(request, content);

			return result.Result;			
		}

		public async Task<List<ChatUserApp>> GetChatUsers()
		{
			return await _apiManagerService.GetFakeAsync<List<ChatUserApp>>("ZalreRen.Library.Resources.ChatUsersJSON.json");
		}

		public async Task<List<ChatUser>> GetChatUserActivityAsync()
		{
			var request = new HttpRequest<List<ChatUser>>
			{
				ApiDefaultMediaType = _prestigeConfiguration.ApiDefaultMediaType,
				ApiPlatformChannel = _prestigeConfiguration.ApiPlatformChannel,
				JsonSerializerSettings = _prestigeConfiguration.DefaultJsonSerializerSettings,
				Url = string.Format("{0}{1}?userId={2}&token={3}", _prestigeConfiguration.PrestigeBaseUrl, _prestigeConfiguration.GetChatUserActivityEndpoint, _authenticationService.Account.CustomerId, (await _authenticationService.Token()).AccessToken)
			};

			var result = await _apiManagerService.GetAsync<List<ChatUser>>(request);
			return result.Result;
		}

		public async Task UpdateChatUserActivityAsync(ChatUser chatUser)
		{
			var request = new HttpRequest<ChatUser>
			{
				ApiDefaultMediaType = _prestigeConfiguration.ApiDefaultMediaType,
				ApiPlatformChannel = _prestigeConfiguration.ApiPlatformChannel,
				JsonSerializerSettings = _prestigeConfiguration.DefaultJsonSerializerSettings,
				Url = string.Format("{0}{1}?userId={2}&token={3}", _prestigeConfiguration.SocketUrl, _prestigeConfiguration.UpdateChatUserActivityEndpoint, _authenticationService.Account.CustomerId, (await _authenticationService.Token()).AccessToken),
				Data = chatUser
			};

			// The reply is typed as NullRequest and discarded, so a failed update is not reported
			// to the caller.
			await _apiManagerService.PostAsync<ChatUser, NullRequest>(request);
		}
	}
}
