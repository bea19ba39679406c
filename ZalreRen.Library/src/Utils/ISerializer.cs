/*
 * Declares string serialization for reference types, deserialization to any type, and Base64Url
 * decoding into bytes.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace ZalreRen.Library.Utils
{
    public interface ISerializer
    {
        string Serialize<T>(T obj) where T : class;
        string Serialize<T>(T obj, object jsonSerializerSettings) where T : class;
        T Deserialize<T>(string value);
        byte[] Base64UrlDecode(string input);
    }
}
