namespace EvviNo.Hub.Win32Agent.Workflow.Entities
{
    using System;

    /// <summary>
    /// Holds install profile parameters
    /// </summary>
    public class InstallProfileParameters
    {
        /// <summary>
        /// Gets or sets profile uuid
        /// </summary>
        public Guid ProfileUuid { get; set; }

        /// <summary>
        /// Gets or sets profile version
        /// </summary>
        public string ProfileVersion { get; set; }

        /// <summary>
        /// Gets or sets profile target type
        /// </summary>
        public ProfileTargetType TargetType { get; set; }

        /// <summary>
        /// Gets or sets install context
        /// </summary>
        public string InstallContext { get; set; }

        /// <summary>
        /// Gets or sets payload types , the value is a string that contains comma separate values
        /// </summary>
        public string PayloadTypes { get; set; }
    }
}
