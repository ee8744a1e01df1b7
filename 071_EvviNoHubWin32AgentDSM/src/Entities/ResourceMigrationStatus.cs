namespace EvviNo.Hub.Win32Agent.DSM.Entities
{
    /// <summary>
    /// Resource Migration status Entity
    /// </summary>
    public class ResourceMigrationStatus
    {
        /// <summary>
        /// Gets or sets value whether app migration is successful or not
        /// </summary>
        public bool Apps { get; set; }

        /// <summary>
        /// Gets or sets value whether profile migration is successful or not
        /// </summary>
        public bool Profiles { get; set; }
    }
}
