/*
 * Holds Device Guard status values for a machine as plain settable properties, typed as unsigned
 * numbers, number arrays, strings and one flag, and keeps the CimInstance it was built from. The
 * console report uses only the Version value, and no property is read from the stored instance
 * here.
 */
using Microsoft.Management.Infrastructure;
using System.Diagnostics.CodeAnalysis;

namespace EvviNo.Hub.Device.Management.Models
{
    [ExcludeFromCodeCoverage]
    public class DeviceGuard : IDeviceGuard, IReportToConsole
    {
        private readonly CimInstance cimInstance;

        public DeviceGuard(CimInstance cimInstance) => this.cimInstance = cimInstance;

        #region IDeviceGuard

        public uint[] AvailableSecurityProperties { get; set; }
        public uint CodeIntegrityPolicyEnforcementStatus { get; set; }
        public string InstanceIdentifier { get; set; }
        public uint[] RequiredSecurityProperties { get; set; }
        public uint[] SecurityServicesConfigured { get; set; }
        public uint[] SecurityServicesRunning { get; set; }
        public uint UsermodeCodeIntegrityPolicyEnforcementStatus { get; set; }
        public string Version { get; set; }
        public uint VirtualizationBasedSecurityStatus { get; set; }
        public bool VirtualMachineIsolation { get; set; }
        public uint[] VirtualMachineIsolationProperties { get; set; }

        #endregion IDeviceGuard

        #region IReportToConsole

        /// <summary>
        /// Returns Version unchanged, so the report is null until a caller assigns that property.
        /// </summary>
        public string ReportToConsole() => this.Version;

        #endregion IReportToConsole
    }
}
