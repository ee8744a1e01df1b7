/*
 * Describes one installed product as settable properties, with install, configure, reinstall,
 * upgrade and uninstall actions that each return a uint. Through IReportToConsole each product can
 * also render itself as text.
 */
namespace EvviNo.Hub.Device.Management.Models
{
    public interface IProduct : IReportToConsole
    {
        ushort AssignmentType { get; set; }
        string Caption { get; set; }
        string Description { get; set; }
        string ElementName { get; set; }
        string HelpLink { get; set; }
        string HelpTelephone { get; set; }
        string IdentifyingNumber { get; set; }
        /// <summary>
        /// There are two install dates, InstallDate as a string and InstallDate2 as a DateTime, and
        /// nothing here keeps them in step, so code reading one should not assume the other
        /// matches.
        /// </summary>
        string InstallDate { get; set; }
        DateTime InstallDate2 { get; set; }
        string InstallLocation { get; set; }
        string InstallSource { get; set; }
        /// <summary>
        /// InstallState is a signed Int16, unlike the unsigned ushort and uint members elsewhere,
        /// so it can hold negative values.
        /// </summary>
        Int16 InstallState { get; set; }
        string InstanceID { get; set; }
        string Language { get; set; }
        string LocalPackage { get; set; }
        string Name { get; set; }
        string PackageCache { get; set; }
        string PackageCode { get; set; }
        string PackageName { get; set; }
        string ProductID { get; set; }
        string RegCompany { get; set; }
        string RegOwner { get; set; }
        string SKUNumber { get; set; }
        string Transforms { get; set; }
        string URLInfoAbout { get; set; }
        string URLUpdateInfo { get; set; }
        string Vendor { get; set; }
        string Version { get; set; }
        uint WarrantyDuration { get; set; }
        DateTime WarrantyStartDate { get; set; }
        uint WordCount { get; set; }
        uint Admin(string options, string packageLocation, string targetLocation);
        uint Advertise(bool allUsers, string options, string packageLocation);
        uint Configure(ushort installLevel, ushort installState, string options);
        /// <summary>
        /// Install and Advertise share the parameter order allUsers, options, packageLocation,
        /// while Admin and Upgrade put options first, so positional calls must follow each
        /// signature.
        /// </summary>
        uint Install(bool allUsers, string options, string packageLocation);
        uint Reinstall(ushort reinstallMode);
        uint Uninstall();
        uint Upgrade(string options, string packageLocation);
    }
}
