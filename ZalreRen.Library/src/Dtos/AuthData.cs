namespace ZalreRen.Library.Dtos
{
    /// <summary>
    /// Password-grant credentials; AuthProvider sends them as form fields (grant_type, username,
    /// password, client_id), not as JSON.
    /// </summary>
    public class AuthData
    {
        public string GrantType { get; set; }

        public string Username { get; set; }

        public string Password { get; set; }

        public string ClientId { get; set; }
    }
}
