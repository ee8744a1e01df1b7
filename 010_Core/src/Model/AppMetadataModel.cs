namespace Core.Model
{
    /// <summary>
    /// Model that represents local database table for App Meta data
    /// </summary>
    public partial class AppMetadataModel
    {
        public int Id { get; set; }

        /// <summary>
        /// Kept as text, alongside the package and version, so the installed app can be matched
        /// locally.
        /// </summary>
        public string ProductCode { get; set; } 

        public string PackageId { get; set; }

        public string Version { get; set; }

        public string ApplicationUuId { get; set; }

        public string Target { get; set; }

        public string ApplicationSourceType { get; set; }

        public string Name { get; set; }

        public string AppDeploymentVersionUuid { get; set; }

    }
}
