namespace EvviNo.Hub.DeviceState
{
    /// <summary>
    /// Basic App model.
    /// </summary>
    public class App
    {
        /// <summary>
        /// Gets or sets the name of the app.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the source of the app.
        /// </summary>
        public int Source { get; set; }

        /// <summary>
        /// Gets or sets the version of the app.
        /// </summary>
        public string Version { get; set; }

        /// <summary>
        /// Gets or sets the app size in kbytes.
        /// </summary>
        public int AppSize { get; set; }

        /// <summary>
        /// Gets or sets the dynamic size in kbytes.
        /// </summary>
        public int DynamicSize { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the app is a system app.
        /// </summary>
        public bool IsSystemApp { get; set; }

        /// <summary>
        /// Gets or sets the bundle identifier of the app.
        /// </summary>
        public string BundleIdentifier { get; set; }
    }
}
