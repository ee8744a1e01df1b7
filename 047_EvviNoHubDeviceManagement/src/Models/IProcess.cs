/*
 * Describes one running process as a flat set of settable properties, with actions on that
 * process. Counters and sizes are uint or ulong values. Every action returns a uint, either alone
 * or as the first element of a tuple that also carries the answer. Through IReportToConsole the
 * same object can render itself as text.
 */
namespace EvviNo.Hub.Device.Management.Models
{
    public interface IProcess : IReportToConsole
    {
        string Caption { get; set; }
        string CommandLine { get; set; }
        string CreationClassName { get; set; }
        /// <summary>
        /// CreationDate, InstallDate and TerminationDate are non-nullable DateTime values, so an
        /// unknown date still holds a value, default(DateTime) unless the implementation assigns
        /// one.
        /// </summary>
        DateTime CreationDate { get; set; }
        string CSCreationClassName { get; set; }
        string CSName { get; set; }
        string Description { get; set; }
        string ExecutablePath { get; set; }
        ushort ExecutionState { get; set; }
        string Handle { get; set; }
        uint HandleCount { get; set; }
        DateTime InstallDate { get; set; }
        ulong KernelModeTime { get; set; }
        uint MaximumWorkingSetSize { get; set; }
        uint MinimumWorkingSetSize { get; set; }
        string Name { get; set; }
        string OSCreationClassName { get; set; }
        string OSName { get; set; }
        ulong OtherOperationCount { get; set; }
        ulong OtherTransferCount { get; set; }
        uint PageFaults { get; set; }
        uint PageFileUsage { get; set; }
        /// <summary>
        /// ParentProcessId is only a number; nothing here resolves it to another IProcess, so
        /// finding the parent takes a separate lookup through IDeviceManagementProvider.
        /// </summary>
        uint ParentProcessId { get; set; }
        uint PeakPageFileUsage { get; set; }
        ulong PeakVirtualSize { get; set; }
        uint PeakWorkingSetSize { get; set; }
        uint Priority { get; set; }
        ulong PrivatePageCount { get; set; }
        uint ProcessId { get; set; }
        uint QuotaNonPagedPoolUsage { get; set; }
        uint QuotaPagedPoolUsage { get; set; }
        uint QuotaPeakNonPagedPoolUsage { get; set; }
        uint QuotaPeakPagedPoolUsage { get; set; }
        ulong ReadOperationCount { get; set; }
        ulong ReadTransferCount { get; set; }
        uint SessionId { get; set; }
        string Status { get; set; }
        DateTime TerminationDate { get; set; }
        uint ThreadCount { get; set; }
        ulong UserModeTime { get; set; }
        ulong VirtualSize { get; set; }
        string WindowsVersion { get; set; }
        ulong WorkingSetSize { get; set; }
        ulong WriteOperationCount { get; set; }
        ulong WriteTransferCount { get; set; }
        uint AttachDebugger();
        (uint returnValue, ulong availableVirtualSize) GetAvailableVirtualSize();
        (uint returnValue, string domain, string user) GetOwner();
        (uint returnValue, string sid) GetOwnerSid();
        /// <summary>
        /// SetPriority takes a signed int although the Priority property is a uint, so moving a
        /// value between them needs a conversion.
        /// </summary>
        uint SetPriority(int priority);
        uint Terminate(uint reason);
    }
}
