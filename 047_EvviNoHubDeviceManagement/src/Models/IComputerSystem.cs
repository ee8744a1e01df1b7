/*
 * Describes the machine as a whole: identity, domain or workgroup membership, boot and reset
 * settings, power and thermal state, processor counts and memory size. It also offers operations
 * that change membership, name and power state. Every operation returns a uint result code. The
 * membership and rename calls take credentials as ordinary strings.
 */
using System;

namespace EvviNo.Hub.Device.Management.Models {
    public interface IComputerSystem : IReportToConsole {
        ushort AdminPasswordStatus { get; set; }

        bool AutomaticManagedPagefile { get; set; }

        bool AutomaticResetBootOption { get; set; }

        bool AutomaticResetCapability { get; set; }

        ushort BootOptionOnLimit { get; set; }

        ushort BootOptionOnWatchDog { get; set; }

        bool BootROMSupported { get; set; }

        ushort[] BootStatus { get; set; }

        string BootupState { get; set; }

        string Caption { get; set; }

        ushort ChassisBootupState { get; set; }

        string ChassisSKUNumber { get; set; }

        string CreationClassName { get; set; }

        /// <summary>
        /// A signed short, so negative offsets fit; keep it signed when mapping values into it.
        /// </summary>
        short CurrentTimeZone { get; set; }

        bool DaylightInEffect { get; set; }

        string Description { get; set; }

        string DNSHostName { get; set; }

        string Domain { get; set; }

        ushort DomainRole { get; set; }

        bool EnableDaylightSavingsTime { get; set; }

        ushort FrontPanelResetStatus { get; set; }

        bool HypervisorPresent { get; set; }

        bool InfraredSupported { get; set; }

        string[] InitialLoadInfo { get; set; }

        DateTime InstallDate { get; set; }

        ushort KeyboardPasswordStatus { get; set; }

        string LastLoadInfo { get; set; }

        string Manufacturer { get; set; }

        string Model { get; set; }

        string Name { get; set; }

        string NameFormat { get; set; }

        bool NetworkServerModeEnabled { get; set; }

        uint NumberOfLogicalProcessors { get; set; }

        uint NumberOfProcessors { get; set; }

        /// <summary>
        /// Raw bytes held in an array with no length limit set by the interface, and the array may
        /// be null.
        /// </summary>
        byte[] OEMLogoBitmap { get; set; }

        string[] OEMStringArray { get; set; }

        bool PartOfDomain { get; set; }

        long PauseAfterReset { get; set; }

        ushort PCSystemType { get; set; }

        ushort PCSystemTypeEx { get; set; }

        ushort[] PowerManagementCapabilities { get; set; }

        bool PowerManagementSupported { get; set; }

        ushort PowerOnPasswordStatus { get; set; }

        ushort PowerState { get; set; }

        ushort PowerSupplyState { get; set; }

        string PrimaryOwnerContact { get; set; }

        string PrimaryOwnerName { get; set; }

        ushort ResetCapability { get; set; }

        /// <summary>
        /// ResetCount and ResetLimit are signed shorts, unlike most counters here, so a negative
        /// value fits and should not be treated as impossible.
        /// </summary>
        short ResetCount { get; set; }

        short ResetLimit { get; set; }

        string[] Roles { get; set; }

        string Status { get; set; }

        string[] SupportContactDescription { get; set; }

        string SystemFamily { get; set; }

        string SystemSKUNumber { get; set; }

        ushort SystemStartupDelay { get; set; }

        string[] SystemStartupOptions { get; set; }

        byte SystemStartupSetting { get; set; }

        string SystemType { get; set; }

        ushort ThermalState { get; set; }

        /// <summary>
        /// A ulong so large totals fit: a value such as 17,179,869,184 would overflow a uint, whose
        /// maximum is 4,294,967,295.
        /// </summary>
        ulong TotalPhysicalMemory { get; set; }

        string UserName { get; set; }

        ushort WakeUpType { get; set; }

        string Workgroup { get; set; }

        // ----- Methods

        uint JoinDomainOrWorkgroup(string accountOU, uint fJoinOptions, string name, string password, string userName);

        /// <summary>
        /// Takes the new name together with a password and user name. Like the join and unjoin
        /// calls it returns only a uint code, so success has to be read from that number.
        /// </summary>
        uint Rename(string name, string password, string userName);

        uint SetPowerState(ushort powerState, DateTime time);

        /// <summary>
        /// Parallels the join call but takes an options value instead of a name and account path.
        /// Both option parameters are raw uint flags with no enum to limit them.
        /// </summary>
        uint UnjoinDomainOrWorkgroup(uint fUnjoinOptions, string password, string userName);
    }
}
