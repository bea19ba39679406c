using System.IO;
using Xamarin.Forms;

namespace ZalreRen.Models
{
    /// <summary>
    /// A photo attached to an appointment: ImageSource to show it, Stream to upload it. Photos
    /// loaded back from an existing appointment have no Stream.
    /// </summary>
    public class AppointmentImageModel
    {
        public ImageSource ImageSource { get; set; }

        public Stream Stream { get; set; }
    }
}
