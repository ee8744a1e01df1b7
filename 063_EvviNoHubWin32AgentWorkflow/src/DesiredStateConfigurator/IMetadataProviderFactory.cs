using EvviNo.Hub.Win32Agent.Workflow.Entities;

namespace EvviNo.Hub.Win32Agent.Workflow.DesiredStateConfigurator
{
    /// <summary>
    /// MetadataProviderFactory to Create implementations based on MetadataProviderType.
    /// </summary>
    public interface IMetadataProviderFactory
    {
        /// <summary>
        /// Create Implementations Based on MetadataProviderType.
        /// </summary>
        /// <param name="type">MetadataProviderType.</param>
        /// <returns>Implementations of IMetadataProvider.</returns>
        IMetadataProvider Create(MetadataProviderType type);
    }
}
