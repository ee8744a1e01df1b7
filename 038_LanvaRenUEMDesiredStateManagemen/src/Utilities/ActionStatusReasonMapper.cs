/*
 * Converts ActionStatusReason values into the schema registry's SupportedDeviceActionStatusReason
 * through a static lookup table built once. Values that are missing from the table throw
 * ArgumentException instead of falling back to a default.
 */
using System.Collections.Generic;
using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.SchemaRegistry.V1.Uem;
using System;

namespace LanvaRen.UEM.DesiredStateManagement.Utilities
{
    public static class ActionStatusReasonMapper
    {
        /// <summary>
        /// Most keys map to the same words in upper snake case. The exceptions are
        /// PermanentResourceAssignmentBlockPresent, which becomes PERMANENT_RESOURCE_BLOCK_PRESENT,
        /// and ActionRemovedDueToForceSync, which becomes ACTION_REMOVED_DUE_TO_FORCESYNC.
        /// Indexer-style initializers overwrite a repeated key silently rather than throwing, so a
        /// key listed twice keeps its last value. An enum member that has no entry here makes the
        /// conversion throw.
        /// </summary>
        private static readonly IReadOnlyDictionary<ActionStatusReason, SupportedDeviceActionStatusReason> StatusReasonMapping =
            new Dictionary<ActionStatusReason, SupportedDeviceActionStatusReason>()
            {
                [ActionStatusReason.Unknown] = SupportedDeviceActionStatusReason.UNKNOWN,
                [ActionStatusReason.VppLicenseNotAvailable] = SupportedDeviceActionStatusReason.VPP_LICENSE_NOT_AVAILABLE,
                [ActionStatusReason.VppLicenseAvailable] = SupportedDeviceActionStatusReason.VPP_LICENSE_AVAILABLE,
                [ActionStatusReason.VppUserNotAssociated] = SupportedDeviceActionStatusReason.VPP_USER_NOT_ASSOCIATED,
                [ActionStatusReason.DependentResourceNotInstalled] = SupportedDeviceActionStatusReason.DEPENDENT_RESOURCE_NOT_INSTALLED,
                [ActionStatusReason.RelayServerSeedingInProgress] = SupportedDeviceActionStatusReason.RELAY_SERVER_SEEDING_IN_PROGRESS,
                [ActionStatusReason.RelayServerSeedingPending] = SupportedDeviceActionStatusReason.RELAY_SERVER_SEEDING_PENDING,
                [ActionStatusReason.HubNotAvailable] = SupportedDeviceActionStatusReason.HUB_NOT_AVAILABLE,
                [ActionStatusReason.BulkActionProtection] = SupportedDeviceActionStatusReason.BULK_ACTION_PROTECTION,
                [ActionStatusReason.NoOperation] = SupportedDeviceActionStatusReason.NO_OPERATION,
                [ActionStatusReason.RemoveActionBlocked] = SupportedDeviceActionStatusReason.REMOVE_ACTION_BLOCKED,
                [ActionStatusReason.NotNow] = SupportedDeviceActionStatusReason.NOT_NOW,
                [ActionStatusReason.ActionFormatError] = SupportedDeviceActionStatusReason.ACTION_FORMAT_ERROR,
                [ActionStatusReason.ActionProcessingErrored] = SupportedDeviceActionStatusReason.ACTION_PROCESSING_ERRORED,
                [ActionStatusReason.PermanentResourceAssignmentBlockPresent] = SupportedDeviceActionStatusReason.PERMANENT_RESOURCE_BLOCK_PRESENT,
                [ActionStatusReason.DeviceWlanMacResolutionFailed] = SupportedDeviceActionStatusReason.DEVICE_WLAN_MAC_RESOLUTION_FAILED,
                [ActionStatusReason.DependentCertificateInstalled] = SupportedDeviceActionStatusReason.DEPENDENT_CERTIFICATE_INSTALLED,
                [ActionStatusReason.ResourceAssigned] = SupportedDeviceActionStatusReason.RESOURCE_ASSIGNED,
                [ActionStatusReason.ResourceVersionChanged] = SupportedDeviceActionStatusReason.RESOURCE_VERSION_CHANGED,
                [ActionStatusReason.ResourceAssignmentRemoved] = SupportedDeviceActionStatusReason.RESOURCE_ASSIGNMENT_REMOVED,
                [ActionStatusReason.InstallRetryRequired] = SupportedDeviceActionStatusReason.INSTALL_RETRY_REQUIRED,
                [ActionStatusReason.ResourceConfigurationChanged] = SupportedDeviceActionStatusReason.RESOURCE_CONFIGURATION_CHANGED,
                [ActionStatusReason.ResourceRemovalRequired] = SupportedDeviceActionStatusReason.RESOURCE_REMOVAL_REQUIRED,
                [ActionStatusReason.AdpChanged] = SupportedDeviceActionStatusReason.ADP_CHANGED,
                [ActionStatusReason.ReasonUndetermined] = SupportedDeviceActionStatusReason.REASON_UNDETERMINED,
                [ActionStatusReason.RetryDeliveryAfterNotNow] = SupportedDeviceActionStatusReason.RETRY_DELIVERY_AFTER_NOT_NOW,
                [ActionStatusReason.NewSessionStarted] = SupportedDeviceActionStatusReason.NEW_SESSION_STARTED,
                [ActionStatusReason.ActionRemovedDueToOverrideDeleteAPICall] = SupportedDeviceActionStatusReason.ACTION_REMOVED_DUE_TO_OVERRIDE_DELETE_API_CALL,
                [ActionStatusReason.ActionRemovedDueToForceSync] = SupportedDeviceActionStatusReason.ACTION_REMOVED_DUE_TO_FORCESYNC,
            };

        /// <summary>
        /// Extension method, so callers write reason.ToSupportedDeviceActionStatusReason().
        /// </summary>
        public static SupportedDeviceActionStatusReason ToSupportedDeviceActionStatusReason(this ActionStatusReason actionStatusReason)
        {
            // TryGetValue avoids a KeyNotFoundException, so a missing key reaches the
            // ArgumentException below, which names the value.
            if (StatusReasonMapping.TryGetValue(actionStatusReason, out var supportedDeviceActionStatusReason))
            {
                return supportedDeviceActionStatusReason;
            }

            // For an enum value that has no defined name, ToString prints its number, so the
            // message still identifies the input.
            throw new ArgumentException("Unsupported assignment status reason: " + actionStatusReason.ToString());
        }
    }
}
