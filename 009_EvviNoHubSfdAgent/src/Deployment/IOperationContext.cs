using System;
using EvviNo.Hub.SfdAgent.Configuration;

namespace EvviNo.Hub.SfdAgent.Deployment
{
    /// <summary>
    /// Defines a context for an operation against apps or content, having nothing to do with the plugin.
    /// </summary>
    public interface IOperationContext
    {
        /// <summary>
        /// Gets the manifest object id.
        /// </summary>
        Guid ManifestId { get; }

        /// <summary>
        /// Gets or sets the status of an operation.
        /// </summary>
        OperationStatus OperationStatus { get; set; }

        /// <summary>
        /// Gets or sets the type of operation.
        /// </summary>
        OperationType OperationType { get; set; }

        /// <summary>
        /// Gets or sets the plugin state code result of the operation.
        /// </summary>
        uint State { get; set; }

        /// <summary>
        /// Gets or sets a flag indicating ongoing suspend or resume pending state. NONE indicates no suspend requested is pending.
        /// </summary>
        PendingState SuspendState { get; set; }

        /// <summary>
        /// Retrieves the plugin error rather than overwriting item status.
        /// </summary>
        int LastError { get; set; }

        /// <summary>
        /// Retrieves the plugin's diagnostic description rather than overwriting item status.
        /// </summary>
        string LastErrorDesc { get; set; }
    }
}
