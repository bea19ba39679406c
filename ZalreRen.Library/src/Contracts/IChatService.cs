/*
 * Chat contract with async calls to list room activities and chat users, upload file bytes with
 * ChatFileUpload data to get a ChatFilePath, and read or update user activity.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

using ZalreRen.Library.Dtos;

namespace ZalreRen.Library.Contracts
{
    public interface IChatService
    {
        Task<List<RoomActivity>> GetChatRoomActivitiesAsync();

        Task<ChatFilePath> PostChatFileUploadAsync(byte[] image, ChatFileUpload chatFileUpload);

        Task<List<ChatUserApp>> GetChatUsers();

        Task<List<ChatUser>> GetChatUserActivityAsync();

        Task UpdateChatUserActivityAsync(ChatUser chatUser);
    }
}
