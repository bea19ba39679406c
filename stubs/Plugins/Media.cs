// Stand-in for Xam.Plugin.Media (CrossMedia): camera and gallery of the phone stand-in, the picture being Phone.PhotoFile.
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using DeviceStandIn;
using Plugin.Media.Abstractions;

namespace Plugin.Media
{
    /// <summary>
    /// Entry point of the media plugin.
    /// </summary>
    public static class CrossMedia
    {
        /// <summary>The camera and gallery of the phone.</summary>
        public static IMedia Current { get; } = new PhoneMedia();
    }

    /// <summary>
    /// Camera and gallery of the phone stand-in. Each capture or pick asks the screen (kind
    /// "photo"); once answered, the picture handed over is the file in <see cref="Phone.PhotoFile"/>.
    /// A dismissed question, or no picture file, is a cancel and gives null.
    /// The picture is handed over as it is: the size and quality options are not applied.
    /// </summary>
    internal class PhoneMedia : IMedia
    {
        /// <summary>The phone stand-in has a camera.</summary>
        public bool IsCameraAvailable => true;

        public bool IsTakePhotoSupported => true;

        public Task<bool> Initialize()
        {
            return Task.FromResult(true);
        }

        public async Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options, CancellationToken token = default(CancellationToken))
        {
            var source = await ChooseAsync("Cámara", "Haz la foto.", token);
            if (source == null)
                return null;

            // The camera saves the photo under the app's pictures folder, in the directory and
            // with the name asked for.
            var folder = Path.Combine(Phone.DataFolder, "Pictures", options?.Directory ?? string.Empty);
            Directory.CreateDirectory(folder);
            var name = options?.Name;
            if (string.IsNullOrEmpty(name))
                name = "IMG_" + DateTime.Now.ToString("yyyyMMdd_HHmmss");
            if (string.IsNullOrEmpty(Path.GetExtension(name)))
                name += Path.GetExtension(source);
            var path = Path.Combine(folder, name);
            File.Copy(source, path, true);
            return new MediaFile(path);
        }

        public async Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null, CancellationToken token = default(CancellationToken))
        {
            var source = await ChooseAsync("Galería", "Elige una foto.", token);
            return source == null ? null : new MediaFile(source);
        }

        private static async Task<string> ChooseAsync(string title, string message, CancellationToken token)
        {
            var ask = Phone.Screen.Ask("photo", title, message);
            var cancelled = new TaskCompletionSource<string>();
            using (token.Register(() => cancelled.TrySetResult(null)))
            {
                var answer = await await Task.WhenAny(ask, cancelled.Task);
                if (answer == null)
                    return null;
            }

            var file = Phone.PhotoFile;
            return !string.IsNullOrEmpty(file) && File.Exists(file) ? file : null;
        }
    }
}

namespace Plugin.Media.Abstractions
{
    /// <summary>
    /// Camera and gallery.
    /// </summary>
    public interface IMedia
    {
        /// <summary>Gets the camera and gallery ready; await it before the rest.</summary>
        Task<bool> Initialize();

        /// <summary>Whether the phone has a camera.</summary>
        bool IsCameraAvailable { get; }

        /// <summary>Whether photos can be taken.</summary>
        bool IsTakePhotoSupported { get; }

        /// <summary>Takes a photo with the camera; null when cancelled.</summary>
        Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options, CancellationToken token = default(CancellationToken));

        /// <summary>Picks a photo from the gallery; null when cancelled.</summary>
        Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null, CancellationToken token = default(CancellationToken));
    }

    /// <summary>
    /// Where a captured file is saved.
    /// </summary>
    public class StoreMediaOptions
    {
        public string Directory { get; set; }
        public string Name { get; set; }
    }

    /// <summary>
    /// Options of a photo capture.
    /// </summary>
    public class StoreCameraMediaOptions : StoreMediaOptions
    {
        public PhotoSize PhotoSize { get; set; }
        public int? MaxWidthHeight { get; set; }
        public int CompressionQuality { get; set; } = 100;
    }

    /// <summary>
    /// Options of a gallery pick.
    /// </summary>
    public class PickMediaOptions
    {
        public PhotoSize PhotoSize { get; set; }
        public int CompressionQuality { get; set; } = 100;
    }

    /// <summary>
    /// Size the photo is brought to.
    /// </summary>
    public enum PhotoSize
    {
        Small,
        Medium,
        Custom,
        MaxWidthHeight
    }

    /// <summary>
    /// A photo file handed over by the camera or gallery.
    /// </summary>
    public class MediaFile : IDisposable
    {
        private readonly string _path;
        private bool _disposed;

        internal MediaFile(string path)
        {
            _path = path;
        }

        /// <summary>Full path of the file.</summary>
        public string Path => _path;

        /// <summary>A new stream over the file's bytes; not once the media file is disposed.</summary>
        public Stream GetStream()
        {
            if (_disposed)
                throw new ObjectDisposedException(nameof(MediaFile));
            return File.OpenRead(_path);
        }

        public void Dispose()
        {
            _disposed = true;
        }
    }
}
