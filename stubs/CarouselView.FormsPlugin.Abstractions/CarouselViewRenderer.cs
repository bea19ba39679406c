// Stand-in for CarouselView.FormsPlugin.Android.CarouselViewRenderer: the head's start of the carousel's renderer.
namespace CarouselView.FormsPlugin.Android
{
    public static class CarouselViewRenderer
    {
        /// <summary>Nothing to register: the device screen shows the carousel's current item itself, with no renderer.</summary>
        public static void Init()
        {
        }
    }
}
