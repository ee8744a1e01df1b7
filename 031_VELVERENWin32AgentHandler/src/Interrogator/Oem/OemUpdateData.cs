using System;

namespace VELVEREN.Win32.AgentHandler.Interrogator.Oem
{
    /// <summary>
    /// One entry of the vendor update tool's activity log, as the OEM update sample reports it.
    /// Type "Error" marks a failed update; InstalledDate is when the entry was logged.
    /// </summary>
    public class OemUpdateData
    {
        public string Level { get; set; }

        public DateTime? InstalledDate { get; set; }

        public string Message { get; set; }

        public string Type { get; set; }

        public string Process { get; set; }

        public string ReleaseID { get; set; }

        public string Name { get; set; }

        public string Version { get; set; }

        public string Criticality { get; set; }

        public DateTime? UpdateDate { get; set; }

        public string UpdateType { get; set; }

        public string Category { get; set; }

        public string Framework { get; set; }

        public string Reboot { get; set; }

        public string Status { get; set; }
    }
}
