namespace ZalreRen.Library.Analytics
{
    /// <summary>
    /// Device info.
    /// </summary>
    public static class DeviceInfo
    {
        /// <summary>
        /// Gets or sets the device unique identifier.
        /// </summary>
        /// <value>The identifier.</value>
        public static string DeviceId { get; set; }

        /// <summary>
        /// Gets or sets the manufacturer.
        /// </summary>
        /// <value>The manufacturer.</value>
        public static string Manufacturer { get; set; }

        /// <summary>
        /// Gets or sets the model.
        /// </summary>
        /// <value>The model.</value>
        public static string Model { get; set; }

        /// <summary>
        /// Gets or sets the version.
        /// </summary>
        /// <value>The version.</value>
        public static string Version { get; set; }

        /// <summary>
        /// Gets or sets the platform.
        /// </summary>
        /// <value>The platform.</value>
        public static string Platform { get; set; }
    }
}
