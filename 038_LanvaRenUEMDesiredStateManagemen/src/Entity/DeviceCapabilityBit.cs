/*
 * Device capabilities identified by explicit, non-contiguous numbers 39 to 57. Numbers in the
 * gaps, such as 41, have no named member.
 */
#pragma warning disable CS1591

namespace LanvaRen.UEM.DesiredStateManagement.Entity
{
    public enum DeviceCapabilityBit
    {
        IsAppAtScaleSupported = 39,
        IsProfileAtScaleSupported = 40,
        IsDeviceTrustSupported = 42,
        IsOfflineDomainJoinEnhancementEnabled = 47,
        IsBaselineDeliveryViaDsmEnabled = 49,
        IsTargetedSystemUpdateSupported = 53,
        IsDeemConfigurationSupported = 54,
        IsCompliancePolicySupported = 57
    }
}
