/*
 * A name and URL pair held in public fields, which Newtonsoft serializes by default.
 */
namespace ZalreRen.Library.Dtos
{
    public class Image
    {
        public string Name;
        public string Url;
    }
}
