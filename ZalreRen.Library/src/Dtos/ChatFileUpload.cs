namespace ZalreRen.Library.Dtos
{
    /// <summary>
    /// Fields of a chat file upload; ChatService sends each as a multipart form field of the same
    /// name, so none may be null.
    /// </summary>
    public class ChatFileUpload
    {
        public string user_name { get; set; }

        public string user_id { get; set; }

        public string room { get; set; }

        public string type { get; set; }

        public string msg { get; set; }

        public long timestamp { get; set; }
    }
}
