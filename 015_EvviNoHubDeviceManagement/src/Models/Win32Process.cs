using System;
using System.Diagnostics.CodeAnalysis;
using Microsoft.Management.Infrastructure;

namespace EvviNo.Hub.Device.Management.Models
{
    [ExcludeFromCodeCoverage]
    public class Win32Process : IProcess, IReportToConsole
    {
        private readonly CimInstance cimInstance;

        internal Win32Process(CimInstance cimInstance) => this.cimInstance = cimInstance;

        #region IProcess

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

        #endregion IProcess

        #region Instance Methods

        public uint AttachDebugger() => this.cimInstance.InvokeMethod("AttachDebugger");

        public (uint returnValue, ulong availableVirtualSize) GetAvailableVirtualSize()
        {
            using (var session = CimSession.Create(null))
            {
                var result = session.InvokeMethod(this.cimInstance, "GetAvailableVirtualSize", new CimMethodParametersCollection());
                return ((uint)result.ReturnValue.Value, (ulong)result.OutParameters["AvailableVirtualSize"].Value);
            }
        }

        public (uint returnValue, string domain, string user) GetOwner()
        {
            using (var session = CimSession.Create(null))
            {
                var result = session.InvokeMethod(this.cimInstance, "GetOwner", new CimMethodParametersCollection());
                return ((uint)result.ReturnValue.Value, (string)result.OutParameters["Domain"].Value, (string)result.OutParameters["User"].Value);
            }
        }

        public (uint returnValue, string sid) GetOwnerSid()
        {
            using (var session = CimSession.Create(null))
            {
                var result = session.InvokeMethod(this.cimInstance, "GetOwnerSid", new CimMethodParametersCollection());
                return ((uint)result.ReturnValue.Value, (string)result.OutParameters["Sid"].Value);
            }
        }

        public uint SetPriority(int priority) => this.cimInstance.InvokeMethod("SetPriority",
                CimMethodParameter.Create("Priority", priority, CimType.SInt32, CimFlags.In));

        public uint Terminate(uint reason) => this.cimInstance.InvokeMethod("Terminate",
                CimMethodParameter.Create("Reason", reason, CimType.UInt32, CimFlags.In));

        #endregion Instance Methods

        #region IReportToConsole

        public string ReportToConsole() => $@"Win32_Process.Handle=""{this.Handle}""";

        #endregion IReportToConsole
    }
}
