/*
 * Holds the BIOS values that the provider loads from the Bios mock key in one pass of
 * LoadProperties. The only behaviour is ReportToConsole, which builds a WMI-style object path from
 * five key properties. Until a load sets them, the array properties stay null and the two dates
 * stay DateTime.MinValue.
 */
using System;
using EvviNo.Hub.Device.Management.Models;

namespace EvviNo.Hub.Device.Management.WinMock.Models
{
    public class Bios : IBios, IReportToConsole
    {
        #region Public Properties

        public ushort[] BiosCharacteristics { get; set; }

        public string[] BIOSVersion { get; set; }

        public string BuildNumber { get; set; }

        public string Caption { get; set; }

        public string CodeSet { get; set; }

        public string CurrentLanguage { get; set; }

        public string Description { get; set; }

        public ushort EmbeddedControllerMajorVersion { get; set; }

        public ushort EmbeddedControllerMinorVersion { get; set; }

        public string IdentificationCode { get; set; }

        public ushort InstallableLanguages { get; set; }

        public DateTime InstallDate { get; set; }

        public string LanguageEdition { get; set; }

        public string[] ListOfLanguages { get; set; }

        public string Manufacturer { get; set; }

        public string Name { get; set; }

        public string OtherTargetOS { get; set; }

        public bool PrimaryBIOS { get; set; }

        public DateTime ReleaseDate { get; set; }

        public string SerialNumber { get; set; }

        public string SMBIOSBIOSVersion { get; set; }

        public ushort SMBIOSMajorVersion { get; set; }

        public ushort SMBIOSMinorVersion { get; set; }

        public bool SMBIOSPresent { get; set; }

        public string SoftwareElementID { get; set; }

        public ushort SoftwareElementState { get; set; }

        public string Status { get; set; }

        public ushort SystemBiosMajorVersion { get; set; }

        public ushort SystemBiosMinorVersion { get; set; }

        public ushort TargetOperatingSystem { get; set; }

        public string Version { get; set; }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// String keys are wrapped in quotes and numeric keys are not, and a null string becomes
        /// nothing between the quotes. For example, Name "A", SoftwareElementID "B", state 3,
        /// target 0 and Version "V" give
        /// Win32_BIOS.Name="A",SoftwareElementID="B",SoftwareElementState=3,TargetOperatingSystem=0,Version="V".
        /// </summary>
        public string ReportToConsole() => $"Win32_BIOS.Name=\"{Name}\",SoftwareElementID=\"{SoftwareElementID}\",SoftwareElementState={SoftwareElementState},TargetOperatingSystem={TargetOperatingSystem},Version=\"{Version}\"";

        #endregion Public Methods
    }
}
