using System;
using System.Diagnostics.CodeAnalysis;
using Microsoft.Management.Infrastructure;

namespace EvviNo.Hub.Device.Management.Models
{
    /// <summary>
    /// <para>Represents the attributes of a Windows computer system's BIOS.</para>
    /// <para>This class represents BIOS data.</para>
    /// <para>Name: Win32_Bios</para> 
    /// <para>MSDocs: https://msdn.microsoft.com/en-us/library/aa394077(v=vs.85).aspx</para>
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class Bios : IBios, IReportToConsole
    {
        private readonly CimInstance cimInstance;

        public Bios(CimInstance cimInstance)
        {
            this.cimInstance = cimInstance;
        }

        /// <summary>
        /// Supported BIOS characteristics. 
        /// </summary>
        public ushort[] BiosCharacteristics { get; set; }
        /// <summary>
        ///  String description of the vendor-independent part of the SMBIOS associated with the system.
        /// </summary>
        public string[] BIOSVersion { get; set; }
        /// <summary>
        /// BIOS creator-defined build number.
        /// </summary>
        public string BuildNumber { get; set; }
        /// <summary>
        /// Short description of an object-a one-line string.
        /// </summary>
        public string Caption { get; set; }
        /// <summary>
        /// Name used to identify a code page supported by the system (for example, "1252").
        /// </summary>
        public string CodeSet { get; set; }
        /// <summary>
        /// Installed system BIOS language (for example, "fre|FR|Français"). 
        /// </summary>
        public string CurrentLanguage { get; set; }
        /// <summary>
        /// Description of an object. 
        /// </summary>
        public string Description { get; set; }
        /// <summary>
        /// Major version number of the embedded controller firmware revision. 
        /// </summary>
        public ushort EmbeddedControllerMajorVersion { get; set; }
        /// <summary>
        /// Minor version number of the embedded controller firmware revision.
        /// </summary>
        public ushort EmbeddedControllerMinorVersion { get; set; }
        /// <summary>
        /// Sid identification could be used to specify a system BIOS. This string is manufacturer dependent.
        /// </summary>
        public string IdentificationCode { get; set; }
        /// <summary>
        /// Number of languages available for installation on this system (for example, "3").  
        /// </summary>
        public ushort InstallableLanguages { get; set; }
        /// <summary>
        /// Date and time the object was installed. 
        /// </summary>
        public DateTime InstallDate { get; set; }
        /// <summary>
        /// Describes the language-specific version of Windows that should be used with this 
        /// BIOS (for example, "Windows NT 5.0 English". 
        /// </summary>
        public string LanguageEdition { get; set; }
        /// <summary>
        /// List of up to 256 manageable language codes supported by the system; format not specified.
        /// </summary>
        public string[] ListOfLanguages { get; set; }
        /// <summary>
        /// Name of the BIOS manufacturer.
        /// </summary>
        public string Manufacturer { get; set; }
        /// <summary>
        /// Inherited Label by which the object is known. 
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Supported operating system version or versions that could be booted with this BIOS.
        /// </summary>
        public string OtherTargetOS { get; set; }
        /// <summary>
        /// On a multiple-BIOS system, boolean property indicating whether this is the primary BIOS.
        /// </summary>
        public bool PrimaryBIOS { get; set; }
        /// <summary>
        /// Date that this BIOS was released by its manufacturer.
        /// </summary>
        public DateTime ReleaseDate { get; set; }
        /// <summary>
        /// Assigned serial number for this BIOS by its manufacturer.
        /// </summary>
        public string SerialNumber { get; set; }
        /// <summary>
        ///  Version string, normally including the BIOS name, actual version, and date 
        ///  (for example: "INTEL - 1.1.9 b4a15").
        /// </summary>
        public string SMBIOSBIOSVersion { get; set; }
        /// <summary>
        /// Major revision number of the SMBIOS firmware revision. 
        /// </summary>
        public ushort SMBIOSMajorVersion { get; set; }
        /// <summary>
        /// Minor revision number of the SMBIOS firmware revision.
        /// </summary>
        public ushort SMBIOSMinorVersion { get; set; }
        /// <summary>
        /// Boolean value indicating whether the system's SMBIOS is made available. 
        /// </summary>
        public bool SMBIOSPresent { get; set; }
        /// <summary>
        /// The software Element identifier. 
        /// </summary>
        public string SoftwareElementID { get; set; }
        /// <summary>
        /// Software element state.
        /// </summary>
        public ushort SoftwareElementState { get; set; }
        /// <summary>
        /// For Plug and Play drivers, this property is the status of the device. 
        /// </summary>
        public string Status { get; set; }
        /// <summary>
        /// Major version number of the system BIOS firmware revision.
        /// </summary>
        public ushort SystemBiosMajorVersion { get; set; }
        /// <summary>
        /// Minor revision number of the system BIOS firmware revision.
        /// </summary>
        public ushort SystemBiosMinorVersion { get; set; }
        /// <summary>
        /// Target operating system.
        /// </summary>
        public ushort TargetOperatingSystem { get; set; }
        /// <summary>
        /// String that describes the BIOS version.
        /// </summary>
        public string Version { get; set; }

        public string ReportToConsole()
        {
            return $@"Win32_BIOS.Name=""{this.Name}"",SoftwareElementID=""{this.SoftwareElementID}"",SoftwareElementState={this.SoftwareElementState},TargetOperatingSystem={this.TargetOperatingSystem},Version=""{this.Version}""";
        }
    }
}
