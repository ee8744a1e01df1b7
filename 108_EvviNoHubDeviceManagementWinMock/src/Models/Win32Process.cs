using System;
using Microsoft.Win32;
using EvviNo.Hub.Device.Management.Models;
using VELVEREN.Win32.Utilities.RegistryManager;

namespace EvviNo.Hub.Device.Management.WinMock.Models
{
    public class Win32Process : IProcess, IReportToConsole
    {
        private readonly IRegistryManager registryManager;
        private readonly RegistryKey key;

        public Win32Process(IRegistryManager registryManager, RegistryKey key)
        {
            this.registryManager = registryManager;
            this.key = key;
        }

        public string Caption { get; set; }
        public string CommandLine { get; set; }
        public string CreationClassName { get; set; }
        public DateTime CreationDate { get; set; }
        public string CSCreationClassName { get; set; }
        public string CSName { get; set; }
        public string Description { get; set; }
        public string ExecutablePath { get; set; }
        public ushort ExecutionState { get; set; }
        public string Handle { get; set; }
        public uint HandleCount { get; set; }
        public DateTime InstallDate { get; set; }
        public ulong KernelModeTime { get; set; }
        public uint MaximumWorkingSetSize { get; set; }
        public uint MinimumWorkingSetSize { get; set; }
        public string Name { get; set; }
        public string OSCreationClassName { get; set; }
        public string OSName { get; set; }
        public ulong OtherOperationCount { get; set; }
        public ulong OtherTransferCount { get; set; }
        public uint PageFaults { get; set; }
        public uint PageFileUsage { get; set; }
        public uint ParentProcessId { get; set; }
        public uint PeakPageFileUsage { get; set; }
        public ulong PeakVirtualSize { get; set; }
        public uint PeakWorkingSetSize { get; set; }
        public uint Priority { get; set; }
        public ulong PrivatePageCount { get; set; }
        public uint ProcessId { get; set; }
        public uint QuotaNonPagedPoolUsage { get; set; }
        public uint QuotaPagedPoolUsage { get; set; }
        public uint QuotaPeakNonPagedPoolUsage { get; set; }
        public uint QuotaPeakPagedPoolUsage { get; set; }
        public ulong ReadOperationCount { get; set; }
        public ulong ReadTransferCount { get; set; }
        public uint SessionId { get; set; }
        public string Status { get; set; }
        public DateTime TerminationDate { get; set; }
        public uint ThreadCount { get; set; }
        public ulong UserModeTime { get; set; }
        public ulong VirtualSize { get; set; }
        public string WindowsVersion { get; set; }
        public ulong WorkingSetSize { get; set; }
        public ulong WriteOperationCount { get; set; }
        public ulong WriteTransferCount { get; set; }

        public uint AttachDebugger()
        {
            registryManager.SetValue(key, "AttachDebugger", true);

            return 0;
        }

        /// <summary>
        /// The outputs are read from the values named as the WMI method's output parameters.
        /// </summary>
        public (uint returnValue, ulong availableVirtualSize) GetAvailableVirtualSize() => (0, ulong.TryParse(registryManager.GetValue(key, "AvailableVirtualSize")?.ToString(), out var size) ? size : 0);

        public (uint returnValue, string domain, string user) GetOwner() => (0, registryManager.GetValue(key, "Domain")?.ToString(), registryManager.GetValue(key, "User")?.ToString());

        public (uint returnValue, string sid) GetOwnerSid() => (0, registryManager.GetValue(key, "Sid")?.ToString());

        public uint SetPriority(int priority)
        {
            registryManager.SetValue(key, "Priority", priority);

            return 0;
        }

        public uint Terminate(uint reason)
        {
            registryManager.SetValue(key, "reason", reason);

            return 0;
        }

        public string ReportToConsole() => $"Win32_Process.Handle=\"{Handle}\"";
    }
}
