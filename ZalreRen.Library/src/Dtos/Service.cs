/*
 * Service entry of four strings with no attributes; JSON names follow serializer settings.
 */
using Newtonsoft.Json;

namespace ZalreRen.Library.Dtos
{
    public class Service
    {
        public string ServiceId { get; set; }

        public string IconSrc { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }
    }
}
