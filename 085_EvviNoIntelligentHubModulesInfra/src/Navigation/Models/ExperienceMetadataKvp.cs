namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Navigation.Models;

/// <summary>
/// A key-value pair between an Experience and its metadata.
/// </summary>
public class ExperienceMetadataKvp
{
    /// <summary>
    /// Gets or sets the experience.
    /// </summary>
    public Experience Experience { get; set; }

    /// <summary>
    /// Gets or sets the ExperienceMetadata.
    /// </summary>
    public ExperienceMetadata Metadata { get; set; } = new ExperienceMetadata();
}
