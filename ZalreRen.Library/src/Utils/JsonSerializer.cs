/*
 * Wraps Newtonsoft.Json to serialize and deserialize objects, and decodes base64url text to bytes.
 */
using System;
using Newtonsoft.Json;

namespace ZalreRen.Library.Utils
{
    public class JsonSerializer : IJsonSerializer, ISerializer
    {
        public string Serialize<T>(T obj) where T : class
        {
            return JsonConvert.SerializeObject(obj);
        }

        public string Serialize<T>(T obj, object jsonSerializerSettings) where T : class
        {
            // The check is on the exact type, so a subclass of JsonSerializerSettings is ignored
            // and default settings are used; a null argument throws at GetType.
            if (jsonSerializerSettings.GetType() == typeof(JsonSerializerSettings))
                return JsonConvert.SerializeObject(obj, (JsonSerializerSettings) jsonSerializerSettings);

            return JsonConvert.SerializeObject(obj);
        }

        public T Deserialize<T>(string value)
        {
            return JsonConvert.DeserializeObject<T>(value);
        }

        public byte[] Base64UrlDecode(string input)
        {
            var output = input;
            output = output.Replace('-', '+'); // 62nd char of encoding
            output = output.Replace('_', '/'); // 63rd char of encoding

            // Standard base64 length must be a multiple of 4; for example 6 characters leave
            // remainder 2 and get "==". A remainder of 1 cannot come from a valid encoding, so it
            // throws.
            switch (output.Length % 4) // Pad with trailing '='s
            {
                case 0: break; // No pad chars in this case
                case 2:
                    output += "==";
                    break; // Two pad chars
                case 3:
                    output += "=";
                    break; // One pad char
                default:
                    throw new Exception("Illegal base64url string!");
            }

            return Convert.FromBase64String(output); // Standard base64 decoder
        }
    }
}
