namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
    using System;

    /// <summary>
    /// Represents OEM Update Sample Entity
    /// </summary>
    [Serializable]
    public class OemUpdateSampleEntity
    {
        /// <summary>
        /// Gets or sets the Level of the OEM Update
        /// </summary>
        public string Level { get; set; }

        /// <summary>
        /// Gets or sets the Installed Date for the OEM Update
        /// </summary>
        public DateTime? InstalledDate { get; set; }

        /// <summary>
        /// Gets or sets the Message of the OEM Update
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// Gets or sets the Type of the OEM Update
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// Gets or sets the Process of the OEM Update
        /// </summary>
        public string Process { get; set; }

        /// <summary>
        /// Gets or sets the releaseID of the OEM Update
        /// </summary>
        public string ReleaseID { get; set; }

        /// <summary>
        /// Gets or sets the Name of the OEM Update
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the Version of the OEM Update
        /// </summary>
        public string Version { get; set; }

        /// <summary>
        /// Gets or sets the Criticality of the OEM Update
        /// </summary>
        public string Criticality { get; set; }

        /// <summary>
        /// Gets or sets the Update date for the OEM Update
        /// </summary>
        public DateTime? UpdateDate { get; set; }

        /// <summary>
        /// Gets or sets the Update type of the OEM Update
        /// </summary>
        public string UpdateType { get; set; }

        /// <summary>
        /// Gets or sets the Category of the OEM Update
        /// </summary>
        public string Category { get; set; }

        /// <summary>
        /// Gets or sets the Framework of the OEM Update
        /// </summary>
        public string Framework { get; set; }

        /// <summary>
        /// Gets or sets the Reboot status of the OEM Update
        /// </summary>
        public string Reboot { get; set; }

        /// <summary>
        /// Gets or sets the Status of the OEM Update
        /// </summary>
        public string Status { get; set; }
    }
}
