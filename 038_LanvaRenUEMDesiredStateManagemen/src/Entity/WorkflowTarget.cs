#pragma warning disable CS1591

namespace LanvaRen.UEM.DesiredStateManagement.Entity
{
    public enum WorkflowTarget
    {
        Unknown = 0,

        /// <summary>
        /// Executed entirely on the device without server interaction.
        /// </summary>
        Device = 1,

        /// <summary>
        /// Executed entirely on the server; results pushed to device.
        /// </summary>
        Server = 2,

        /// <summary>
        /// Orchestrated across both server and device.
        /// </summary>
        Hybrid = 3
    }
}
