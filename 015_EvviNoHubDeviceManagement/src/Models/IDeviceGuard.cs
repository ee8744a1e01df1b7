/*
 * Declares a read-write device-guard status record on top of IReportToConsole: five UInt32 arrays
 * of properties and services, three UInt32 status codes, two strings and one Boolean isolation
 * flag.
 */
using System;

namespace EvviNo.Hub.Device.Management.Models {

    public interface IDeviceGuard : IReportToConsole {
        UInt32[] AvailableSecurityProperties { get; set; }
        UInt32 CodeIntegrityPolicyEnforcementStatus { get; set; }
        String InstanceIdentifier { get; set; }
        UInt32[] RequiredSecurityProperties { get; set; }
        UInt32[] SecurityServicesConfigured { get; set; }
        UInt32[] SecurityServicesRunning { get; set; }
        UInt32 UsermodeCodeIntegrityPolicyEnforcementStatus { get; set; }
        String Version { get; set; }
        UInt32 VirtualizationBasedSecurityStatus { get; set; }
        Boolean VirtualMachineIsolation { get; set; }
        UInt32[] VirtualMachineIsolationProperties { get; set; }
    }
}
