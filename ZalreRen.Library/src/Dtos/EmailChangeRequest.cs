/*
 * Customer id and email; with no attributes, JSON names follow the serializer settings.
 */
namespace ZalreRen.Library.Dtos
{
    public class EmailChangeRequest
    {
        public string CustomerId { get; set; }
        public string Email { get; set; }
    }
}
