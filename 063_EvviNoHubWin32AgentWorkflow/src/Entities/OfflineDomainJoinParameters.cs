namespace EvviNo.Hub.Win32Agent.Workflow.Entities
{
    using System;

    /// <summary>
    /// Holds offline domain join parameters
    /// </summary>
    public class OfflineDomainJoinParameters
    {
        /// <summary>
        /// Gets or sets DomainConfigName
        /// </summary>
        public string DomainConfigName { get; set; }

        /// <summary>
        /// Gets or sets DomainConfigUUID
        /// </summary>
        public Guid DomainConfigUUID { get; set; }

        /// <summary>
        /// Gets or sets DomainOrganizationUnit
        /// </summary>
        public string DomainOrganizationUnit { get; set; }
    }
}
