using EvviNo.IntelligentHub.Modules.Infra.Contract.Enums;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Models
{
    /// <summary>
    /// Advance model to store values.
    /// </summary>
    public class AdvanceSettings
    {
        /// <summary>
        /// Gets or sets a value indicating whether is image mode enabled.
        /// </summary>
        public bool IsImageMode { get; set; }

        /// <summary>
        /// Gets or sets ProxySettingField.
        /// </summary>
        public string? ProxySettingField { get; set; }

        /// <summary>
        /// Gets or sets ProxyType.
        /// </summary>
        public string? ProxyType { get; set; }

        /// <summary>
        /// Gets or sets ProxyServerAddress.
        /// </summary>
        public string? ProxyServerAddress { get; set; }

        /// <summary>
        /// Gets or sets ProxyServerPort.
        /// </summary>
        public string? ProxyServerPort { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether ProxyPassword is required.
        /// </summary>
        public bool IsProxyPasswordRequired { get; set; }

        /// <summary>
        /// Gets or sets ProxyUsername.
        /// </summary>
        public string? ProxyUsername { get; set; }

        /// <summary>
        /// Gets or sets ProxyPassword.
        /// </summary>
        public string? ProxyPassword { get; set; }
    }
}
