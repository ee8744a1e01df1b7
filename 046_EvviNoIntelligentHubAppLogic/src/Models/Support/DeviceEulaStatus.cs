namespace EvviNo.IntelligentHub.App.Logic.Models.Support
{
    /// <summary>
    /// Device Eula Status.
    /// </summary>
    public class DeviceEulaStatus
    {
        /// <summary>
        /// Gets or sets a value indicating whether the EULA is visible.
        /// </summary>
        public bool IsVisible { get; set; }

        /// <summary>
        /// Gets or sets the EULA status text.
        /// </summary>
        public string StatusText { get; set; }

        /// <summary>
        /// Gets or sets the EULA status text color.
        /// </summary>
        public string StatusColor { get; set; }

        /// <summary>
        /// Gets or sets the UUID for the EULA.
        /// </summary>
        public string EulaUuid { get; set; }
    }
}
