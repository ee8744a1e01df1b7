namespace EvviNo.Hub.Sdk.Diagnostics
{
    /// <summary>
    /// This interface defines the package object.
    /// </summary>
    public interface IPackageInfo
    {
        /// <summary>
        /// Gets the application name.
        /// </summary>
        string ApplicationName { get; }

        /// <summary>
        /// Gets the application version.
        /// </summary>
        string ApplicationVersion { get; }

        /// <summary>
        /// Gets the process architecture.
        /// </summary>
        string Architecture { get; }

        /// <summary>
        /// Gets the family name.
        /// </summary>
        string FamilyName { get; }

        /// <summary>
        /// Gets the full name.
        /// </summary>
        string FullName { get; }

        /// <summary>
        /// Gets if the package is a framework or not.
        /// </summary>
        string IsFramework { get; }

        /// <summary>
        /// Gets the package id.
        /// </summary>
        string PackageId { get; }

        /// <summary>
        /// Gets the publisher.
        /// </summary>
        string Publisher { get; }

        /// <summary>
        /// Gets the publisher id.
        /// </summary>
        string PublisherId { get; }

        /// <summary>
        /// Gets the resource id.
        /// </summary>
        string ResourceId { get; }
    }
}
