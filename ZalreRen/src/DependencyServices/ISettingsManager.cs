/*
 * Contract for a platform service that opens the device's settings.
 */
namespace ZalreRen.DependencyServices
{
    public interface ISettingsManager
    {
        void OpenSettings();
    }
}
