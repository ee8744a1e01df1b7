/*
 * Package identity, plus a derived type that adds display and install facts.
 */
using System;

namespace VELVEREN.Win32.Agent.Entity.ApplicationDetails
{
    public class PackageDetails
    {
        public string FamilyName { get; set; }
        public string FullName { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// System.Version compares part by part as numbers, so 10.0.1 sorts after 9.9.
        /// </summary>
        public Version Version { get; set; }
    }

    public class PackageDetailsExtended: PackageDetails
    {
        public string DisplayName { get; set; }
        public string Publisher { get; set; } 
        public string PublisherId { get; set; }
        /// <summary>
        /// InstallDate is a string, stored as supplied.
        /// </summary>
        public string InstallDate { get; set; }
        public string InstallLocation { get; set; }
        public bool IsSystemApp { get; set; }
    }
}
