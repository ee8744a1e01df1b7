/*
 * Describes the installed operating system: build and version strings, locale and time zone, boot
 * and system paths, memory and paging figures, and process and user counts. Its operations reboot,
 * shut down and set the clock, and every one returns a uint result code. LastBootUpTime and
 * LocalDateTime together let a caller derive uptime without another call.
 */
using System;

namespace EvviNo.Hub.Device.Management.Models
{
    public interface IOperatingSystem : IReportToConsole
    {
        string BootDevice { get; set; }

        string BuildNumber { get; set; }

        string BuildType { get; set; }

        string Caption { get; set; }

        string CodeSet { get; set; }

        string CountryCode { get; set; }

        string CreationClassName { get; set; }

        string CSCreationClassName { get; set; }

        string CSDVersion { get; set; }

        string CSName { get; set; }

        short CurrentTimeZone { get; set; }

        bool DataExecutionPrevention_32BitApplications { get; set; }

        bool DataExecutionPrevention_Available { get; set; }

        bool DataExecutionPrevention_Drivers { get; set; }

        byte DataExecutionPrevention_SupportPolicy { get; set; }

        bool Debug { get; set; }

        string Description { get; set; }

        bool Distributed { get; set; }

        uint EncryptionLevel { get; set; }

        byte ForegroundApplicationBoost { get; set; }

        /// <summary>
        /// Memory and paging sizes are ulong. Free against total gives usage: FreePhysicalMemory
        /// 2,000,000 of TotalVisibleMemorySize 8,000,000 leaves 75% in use, and a zero total must
        /// be skipped before dividing.
        /// </summary>
        ulong FreePhysicalMemory { get; set; }

        ulong FreeSpaceInPagingFiles { get; set; }

        ulong FreeVirtualMemory { get; set; }

        DateTime InstallDate { get; set; }

        uint LargeSystemCache { get; set; }

        /// <summary>
        /// Uptime is LocalDateTime minus LastBootUpTime: 10:00 minus 07:30 on the same day gives 2
        /// h 30 min. Both values must come from the same read, or the difference is off by the time
        /// between reads.
        /// </summary>
        DateTime LastBootUpTime { get; set; }

        DateTime LocalDateTime { get; set; }

        string Locale { get; set; }

        string Manufacturer { get; set; }

        uint MaxNumberOfProcesses { get; set; }

        ulong MaxProcessMemorySize { get; set; }

        string[] MUILanguages { get; set; }

        string Name { get; set; }

        uint NumberOfLicensedUsers { get; set; }

        uint NumberOfProcesses { get; set; }

        uint NumberOfUsers { get; set; }

        uint OperatingSystemSKU { get; set; }

        string Organization { get; set; }

        string OSArchitecture { get; set; }

        uint OSLanguage { get; set; }

        uint OSProductSuite { get; set; }

        ushort OSType { get; set; }

        string OtherTypeDescription { get; set; }

        bool PAEEnabled { get; set; }

        string PlusProductID { get; set; }

        string PlusVersionNumber { get; set; }

        bool PortableOperatingSystem { get; set; }

        bool Primary { get; set; }

        uint ProductType { get; set; }

        string RegisteredUser { get; set; }

        string SerialNumber { get; set; }

        ushort ServicePackMajorVersion { get; set; }

        ushort ServicePackMinorVersion { get; set; }

        ulong SizeStoredInPagingFiles { get; set; }

        string Status { get; set; }

        uint SuiteMask { get; set; }

        string SystemDevice { get; set; }

        string SystemDirectory { get; set; }

        string SystemDrive { get; set; }

        ulong TotalSwapSpaceSize { get; set; }

        ulong TotalVirtualMemorySize { get; set; }

        ulong TotalVisibleMemorySize { get; set; }

        string Version { get; set; }

        string WindowsDirectory { get; set; }

        // ----- Methods

        uint Reboot();

        /// <summary>
        /// Takes a local time, in the same sense as the LocalDateTime property.
        /// </summary>
        uint SetDateTime(DateTime localDateTime);

        uint Shutdown();

        /// <summary>
        /// Flags and reserved are signed ints here, while Win32ShutdownTracker pairs an int flags
        /// with uint reason code and timeout values, so the two calls do not share a parameter
        /// shape.
        /// </summary>
        uint Win32Shutdown(int flags, int reserved);

        uint Win32ShutdownTracker(string comment, int flags, uint reasonCode, uint timeout);
    }
}
