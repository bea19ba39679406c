namespace ZalreRen.DependencyServices
{
    /// <summary>
    /// Platform service giving device and app details as strings. The version number and build
    /// number are separate values, and the force-update platform name differs from the plain
    /// platform name.
    /// </summary>
    public interface IDeviceInfo
    {
        /// <summary>
        /// Gets the User id.
        /// </summary>
        /// <returns>The User id.</returns>
        string GetInnerId();

        /// <summary>
        /// Return the mobile model
        /// </summary>
        /// <returns>The mobile model.</returns>
        string GetModel();

        /// <summary>
        /// Gets the device app version
        /// </summary>
        /// <returns>The Device app version.</returns>
        string GetVersionNumber();

        /// <summary>
        /// Gets the device app build number.
        /// </summary>
        /// <returns>The Device build number.</returns>
        string GetBuildNumber();

        /// <summary>
        /// Gets the platform.
        /// </summary>
        /// <returns>The Platform iOS or Android.</returns>
        string GetPlatform();
        
        /// <summary>
        /// Gets the force update platform.
        /// </summary>
        /// <returns>The Platform iOS_PRO or Android_PRO.</returns>
        string GetForceUpdatePlatform();
    }
}
