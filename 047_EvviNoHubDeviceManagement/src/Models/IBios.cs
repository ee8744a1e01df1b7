/*
 * Describes firmware details as read-and-write properties with no operations, reportable through
 * IReportToConsole. Version data appears in several independent forms: a string array, a single
 * string, and major/minor ushort pairs. Nothing here keeps those forms consistent with each other.
 */
using System;

namespace EvviNo.Hub.Device.Management.Models
{
    public interface IBios : IReportToConsole
    {
        ushort[] BiosCharacteristics { get; set; }

        /// <summary>
        /// Holds several version strings, separate from the single Version string below, so the two
        /// properties can disagree.
        /// </summary>
        string[] BIOSVersion { get; set; }

        string BuildNumber { get; set; }

        string Caption { get; set; }

        string CodeSet { get; set; }

        string CurrentLanguage { get; set; }

        string Description { get; set; }

        ushort EmbeddedControllerMajorVersion { get; set; }

        ushort EmbeddedControllerMinorVersion { get; set; }

        string IdentificationCode { get; set; }

        ushort InstallableLanguages { get; set; }

        DateTime InstallDate { get; set; }

        string LanguageEdition { get; set; }

        string[] ListOfLanguages { get; set; }

        string Manufacturer { get; set; }

        string Name { get; set; }

        string OtherTargetOS { get; set; }

        bool PrimaryBIOS { get; set; }

        DateTime ReleaseDate { get; set; }

        string SerialNumber { get; set; }

        string SMBIOSBIOSVersion { get; set; }

        /// <summary>
        /// Major and minor parts are separate ushorts that the caller combines, e.g. 3 and 2 for a
        /// version written 3.2.
        /// </summary>
        ushort SMBIOSMajorVersion { get; set; }

        ushort SMBIOSMinorVersion { get; set; }

        bool SMBIOSPresent { get; set; }

        string SoftwareElementID { get; set; }

        ushort SoftwareElementState { get; set; }

        string Status { get; set; }

        ushort SystemBiosMajorVersion { get; set; }

        ushort SystemBiosMinorVersion { get; set; }

        ushort TargetOperatingSystem { get; set; }

        string Version { get; set; }
    }
}
