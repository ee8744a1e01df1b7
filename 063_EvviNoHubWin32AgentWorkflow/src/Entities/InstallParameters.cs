namespace EvviNo.Hub.Win32Agent.Workflow.Entities
{
    using System;

    /// <summary>
    /// Holds install parameters
    /// </summary>
    public class InstallParameters
    {
        /// <summary>
        /// Gets or sets ApplicationUuid
        /// </summary>
        public Guid ApplicationUuid { get; set; }

        /// <summary>
        /// Gets or sets ProductCode
        /// </summary>
        public string ProductCode { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this app is required app to be installed
        /// </summary>
        public bool IsRequiredApp { get; set; }

        /// <summary>
        /// Gets or sets Version
        /// </summary>
        public string Version { get; set; }

        /// <summary>
        /// Gets or sets PackageIdentifier
        /// </summary>
        public string PackageIdentifier { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this is app with exact version or latest version [true | false]
        /// </summary>
        public bool IsExactVersion { get; set; }
    }
}
