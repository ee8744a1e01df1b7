namespace EvviNo.Hub.Win32Agent.Business.Events.AppDeploymentOperations.AppReboot
{
    using LanvaRen.UEM.DesiredStateManagement.Entity;

    /// <summary>
    /// Class of reboot resource.
    /// </summary>
    internal class RebootResource
    {
        /// <summary>
        /// The type of the resource.
        /// </summary>
        public ResourceType ResourceType { get; set; }

        /// <summary>
        /// The identifier of the resource.
        /// </summary>
        public string ResourceId { get; set; }

        /// <summary>
        /// The name of the resource.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The delay after restart.
        /// </summary>
        public string RestartDelayAfter { get; set; }

        /// <summary>
        /// The timeout of system prompt.
        /// </summary>
        public uint? SystemPromptTimeout { get; set; }
    }
}
