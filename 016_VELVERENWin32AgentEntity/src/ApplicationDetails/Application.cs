/*
 * Plain record of one installed application, with no logic; dates stay strings as read, and
 * UserUuid is nullable, so an entry can carry no user.
 */
using System;

namespace VELVEREN.Win32.Agent.Entity.ApplicationDetails
{
    public class Application
    {
        public long AppSize { get; set; }

        public long DynamicSize { get; set; }

        public string Version { get; set; }

        public string Name { get; set; }

        public string Identifier { get; set; }

        public string ProductKey { get; set; }

        public Guid? UserUuid { get; set; }

        /// <summary>
        /// InstalledUsingMsi, IsSystemApp and IsDeviceScope default to false when they are not set.
        /// </summary>
        public bool InstalledUsingMsi { get; set; }

        public bool IsSystemApp { get; set; }

        public bool IsDeviceScope { get; set; }

        public string InstalledDate { get; set; }

        public string ReportedPublisher { get; set; }

        public string InstalledLocation { get; set; }

        public string InstalledLanguage { get; set; }

        public ArchitectureType ArchitectureType { get; set; }

        /// <summary>
        /// Both uninstall strings are kept as given and are not parsed.
        /// </summary>
        public string UnInstallString { get; set; }

        public string QuietUninstallString { get; set; }

        public ReportedType ReportedType { get; set; }

        public string DisplayName { get; set; }

        public string PublisherId { get; set; }
    }
}
