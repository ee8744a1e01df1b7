using System.Collections.Generic;
using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.SchemaRegistry.V1.Uem;
using System;

namespace LanvaRen.UEM.DesiredStateManagement.Utilities
{
    public static class ActionStatusReasonMapper
    {
        private static readonly IReadOnlyDictionary<ActionStatusReason, SupportedDeviceActionStatusReason> StatusReasonMapping =
            new Dictionary<ActionStatusReason, SupportedDeviceActionStatusReason>()
            {
                [ActionStatusReason.Unknown] = SupportedDeviceActionStatusReason.ActionStatusReasonUnset,
                [ActionStatusReason.VppLicenseNotAvailable] = SupportedDeviceActionStatusReason.VppLicenseNotAvailable,
                [ActionStatusReason.VppLicenseAvailable] = SupportedDeviceActionStatusReason.VppLicenseAvailable,
                [ActionStatusReason.VppUserNotAssociated] = SupportedDeviceActionStatusReason.VppUserNotAssociated,
                [ActionStatusReason.DependentResourceNotInstalled] = SupportedDeviceActionStatusReason.DependentResourceNotInstalled,
                [ActionStatusReason.RelayServerSeedingInProgress] = SupportedDeviceActionStatusReason.RelayServerSeedingInProgress,
                [ActionStatusReason.RelayServerSeedingPending] = SupportedDeviceActionStatusReason.RelayServerSeedingPending,
                [ActionStatusReason.HubNotAvailable] = SupportedDeviceActionStatusReason.HubIsNotAvailable,
                [ActionStatusReason.BulkActionProtection] = SupportedDeviceActionStatusReason.BulkActionProtection,
                [ActionStatusReason.NoOperation] = SupportedDeviceActionStatusReason.NoOperation,
                [ActionStatusReason.RemoveActionBlocked] = SupportedDeviceActionStatusReason.RemoveActionBlocked,
                [ActionStatusReason.NotNow] = SupportedDeviceActionStatusReason.NotNow,
                [ActionStatusReason.ActionFormatError] = SupportedDeviceActionStatusReason.ActionFormatError,
                [ActionStatusReason.ActionProcessingErrored] = SupportedDeviceActionStatusReason.ActionProcessingErrored,
                [ActionStatusReason.PermanentResourceAssignmentBlockPresent] = SupportedDeviceActionStatusReason.PermanentResourceAssignmentBlockPresent,
                [ActionStatusReason.DeviceWlanMacResolutionFailed] = SupportedDeviceActionStatusReason.DeviceWlanMacResolutionFailed,
                [ActionStatusReason.DependentCertificateInstalled] = SupportedDeviceActionStatusReason.DependentCertificateInstalled,
                [ActionStatusReason.ResourceAssigned] = SupportedDeviceActionStatusReason.ResourceAssigned,
                [ActionStatusReason.ResourceVersionChanged] = SupportedDeviceActionStatusReason.ResourceVersionChanged,
                [ActionStatusReason.ResourceAssignmentRemoved] = SupportedDeviceActionStatusReason.ResourceAssignmentRemoved,
                [ActionStatusReason.InstallRetryRequired] = SupportedDeviceActionStatusReason.InstallRetryRequired,
                [ActionStatusReason.ResourceConfigurationChanged] = SupportedDeviceActionStatusReason.ResourceConfigurationChanged,
                [ActionStatusReason.ResourceRemovalRequired] = SupportedDeviceActionStatusReason.ResourceRemovalRequired,
                [ActionStatusReason.AdpChanged] = SupportedDeviceActionStatusReason.AdpChanged,
                [ActionStatusReason.ReasonUndetermined] = SupportedDeviceActionStatusReason.ReasonUndetermined,
                [ActionStatusReason.RetryDeliveryAfterNotNow] = SupportedDeviceActionStatusReason.RetryDeliveryAfterNotNow,
                [ActionStatusReason.NewSessionStarted] = SupportedDeviceActionStatusReason.NewSessionStarted,
                [ActionStatusReason.ActionRemovedDueToOverrideDeleteAPICall] = SupportedDeviceActionStatusReason.ActionRemovedDueToOverrideDeleteApiCall,
                [ActionStatusReason.ActionRemovedDueToForceSync] = SupportedDeviceActionStatusReason.ActionRemovedDueToForceSync,
            };

        public static SupportedDeviceActionStatusReason ToSupportedDeviceActionStatusReason(this ActionStatusReason actionStatusReason)
        {
            if (StatusReasonMapping.TryGetValue(actionStatusReason, out var supportedDeviceActionStatusReason))
            {
                return supportedDeviceActionStatusReason;
            }

            throw new ArgumentException("Unsupported assignment status reason: " + actionStatusReason.ToString());
        }
    }
}
