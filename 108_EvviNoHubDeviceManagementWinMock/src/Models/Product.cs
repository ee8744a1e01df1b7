/*
 * Holds one installed-product record as plain settable properties and answers every product action
 * with ModelBase.NotSupported. The only behaviour is ReportToConsole, which formats a one-line key
 * from the identifying number, name and version in the same shape as a Win32_Product object path.
 */
using System;
using EvviNo.Hub.Device.Management.Models;

namespace EvviNo.Hub.Device.Management.WinMock.Models
{
    /// <summary>
    /// Properties do no validation, so a caller can leave any of them null or default and the
    /// object still reports.
    /// </summary>
    public class Product : IProduct, IReportToConsole
    {
        public ushort AssignmentType { get; set; }
        public string Caption { get; set; }
        public string Description { get; set; }
        public string ElementName { get; set; }
        public string HelpLink { get; set; }
        public string HelpTelephone { get; set; }
        public string IdentifyingNumber { get; set; }
        public string InstallDate { get; set; }
        /// <summary>
        /// InstallDate and InstallDate2 are separate values; setting one does not update the other.
        /// </summary>
        public DateTime InstallDate2 { get; set; }
        public string InstallLocation { get; set; }
        public string InstallSource { get; set; }
        public Int16 InstallState { get; set; }
        public string InstanceID { get; set; }
        public string Language { get; set; }
        public string LocalPackage { get; set; }
        public string Name { get; set; }
        public string PackageCache { get; set; }
        public string PackageCode { get; set; }
        public string PackageName { get; set; }
        public string ProductID { get; set; }
        public string RegCompany { get; set; }
        public string RegOwner { get; set; }
        public string SKUNumber { get; set; }
        public string Transforms { get; set; }
        public string URLInfoAbout { get; set; }
        public string URLUpdateInfo { get; set; }
        public string Vendor { get; set; }
        public string Version { get; set; }
        public uint WarrantyDuration { get; set; }
        public DateTime WarrantyStartDate { get; set; }
        public uint WordCount { get; set; }

        // The mock builds this model without a key, so these actions have nowhere to be recorded.
        public uint Admin(string options, string packageLocation, string targetLocation) => ModelBase.NotSupported;

        /// <summary>
        /// Arguments are ignored and no property changes, so InstallState and the other fields stay
        /// as set after any of these calls.
        /// </summary>
        public uint Advertise(bool allUsers, string options, string packageLocation) => ModelBase.NotSupported;

        public uint Configure(ushort installLevel, ushort installState, string options) => ModelBase.NotSupported;

        public uint Install(bool allUsers, string options, string packageLocation) => ModelBase.NotSupported;

        public uint Reinstall(ushort reinstallMode) => ModelBase.NotSupported;

        public uint Uninstall() => ModelBase.NotSupported;

        public uint Upgrade(string options, string packageLocation) => ModelBase.NotSupported;

        /// <summary>
        /// With IdentifyingNumber "{A}", Name "Tool" and Version "1.0" the result is
        /// Win32_Product.IdentifyingNumber="{A}",Name="Tool",Version="1.0"; a null property
        /// interpolates as an empty string between its quotes.
        /// </summary>
        public string ReportToConsole() => $"Win32_Product.IdentifyingNumber=\"{IdentifyingNumber}\",Name=\"{Name}\",Version=\"{Version}\"";
    }
}
