using System.Runtime.Serialization;

namespace LanvaRen.UEM.DesiredStateManagement.Entity
{
    /// <summary>
    /// Action status reasons
    /// </summary>
    public enum ActionStatusReason
    {
        /// <summary>
        /// No failure / blocked reason
        /// </summary>
        [EnumMember(Value = "UNKNOWN")]
        Unknown = 0,

        /// <summary>
        /// No VPP license available.
        /// </summary>
        [EnumMember(Value = "VPP_LICENSE_NOT_AVAILABLE")]
        VppLicenseNotAvailable = 1,

        /// <summary>
        /// User not associated to VPP account
        /// </summary>
        [EnumMember(Value = "VPP_USER_NOT_ASSOCIATED")]
        VppUserNotAssociated = 2,

        /// <summary>
        /// Dependent resource not installed on device
        /// </summary>
        [EnumMember(Value = "DEPENDENT_RESOURCE_NOT_INSTALLED")]
        DependentResourceNotInstalled = 3,

        /// <summary>
        /// Relay server is waiting for an update to a replication resource before it can send its actions.
        /// This happens when the replica file sent to the relay is out of date.
        /// </summary>
        [EnumMember(Value = "RELAY_SERVER_SEEDING_IN_PROGRESS")]
        RelayServerSeedingInProgress = 4,

        /// <summary>
        /// Relay server is waiting for an update to a replication resource before it can send its actions.
        /// This happens when the replica file sent to the relay has not yet been prepared.
        /// </summary>
        [EnumMember(Value = "RELAY_SERVER_SEEDING_PENDING")]
        RelayServerSeedingPending = 5,

        /// <summary>
        /// Hub is not available
        /// </summary>
        [EnumMember(Value = "HUB_NOT_AVAILABLE")]
        HubNotAvailable = 6,

        /// <summary>
        /// Action blocked by bulk action protection
        /// </summary>
        [EnumMember(Value = "BULK_ACTION_PROTECTION")]
        BulkActionProtection = 7,

        /// <summary>
        /// Action is a no operation (meaning it was generated for undo policy but undo policy is not configured)
        /// This may occur if a request is not mapped to a desired state. Such actions can imply a NO_OP or any null operations
        /// resulting from mapping rules.
        /// </summary>
        [EnumMember(Value = "NO_OP")]
        NoOperation = 8,

        /// <summary>
        /// Remove action not applicable (only used for legacy commands)
        /// </summary>
        [EnumMember(Value = "REMOVE_ACTION_BLOCKED")]
        RemoveActionBlocked = 9,

        /// <summary>
        /// Resource is not available to device to download due to NotNow message. 
        /// Actions will be processed later once the NotNow has been served (based on NotNow mechanism).
        /// </summary>
        [EnumMember(Value = "NOT_NOW")]
        NotNow = 10,

        /// <summary>
        /// Error occurred during processing action, action will be reprocessed at next default fetch interval
        /// </summary>
        [EnumMember(Value = "ACTION_PROCESSING_ERRORED")]
        ActionProcessingErrored = 11,

        /// <summary>
        /// LowLevelAction format error
        /// </summary>
        [EnumMember(Value = "ACTION_FORMAT_ERROR")]
        ActionFormatError = 12,

        /// <summary>
        /// Permanent resource assignment (resource assignment without a start/end date) is present
        /// (overriding an assignment with an end date) so make this action now or later action unapplicable for device.
        /// </summary>
        [EnumMember(Value = "PERMANENT_RESOURCE_ASSIGNMENT_BLOCK_PRESENT")]
        PermanentResourceAssignmentBlockPresent = 13,

        /// <summary>
        /// The vpp_license_available
        /// </summary>
        [EnumMember(Value = "VPP_LICENSE_AVAILABLE")]
        VppLicenseAvailable = 14,

        /// <summary>
        /// The new_session_started
        /// </summary>
        [EnumMember(Value = "NEW_SESSION_STARTED")]
        NewSessionStarted = 15,

        /// <summary>
        /// The device_wlan_mac_resolution_failed
        /// </summary>
        [EnumMember(Value = "DEVICE_WLAN_MAC_RESOLUTION_FAILED")]
        DeviceWlanMacResolutionFailed = 16,

        /// <summary>
        /// Action was removed from the user
        ///  in device due to force sync
        /// </summary>
        [EnumMember(Value = "ACTION_REMOVED_DUE_TO_FORCE_SYNC")]
        ActionRemovedDueToForceSync = 17,

        /// <summary>
        /// Action was removed from the device due
        /// to override delete call from the user
        /// </summary>
        [EnumMember(Value = "ACTION_REMOVED_DUE_TO_OVERRIDE_DELETE_API_CALL")]
        ActionRemovedDueToOverrideDeleteAPICall = 18,

        /// <summary>
        /// The dependent_certificate_installed
        /// </summary>
        [EnumMember(Value = "DEPENDENT_CERTIFICATE_INSTALLED")]
        DependentCertificateInstalled = 19,

        /// <summary>
        /// Resource assigned.
        /// This removes the 'fetch more frequently' feature for the queued resources.
        /// </summary>
        [EnumMember(Value = "RESOURCE_ASSIGNED")]
        ResourceAssigned = 20,

        /// <summary>
        /// Resource version changed. This may have occured because a resource was edited on SRM.
        /// </summary>
        [EnumMember(Value = "RESOURCE_VERSION_CHANGED")]
        ResourceVersionChanged = 21,

        /// <summary>
        /// Resource assignment removed. This may have occurred because a resource was un-assigned from a device/user.
        /// </summary>
        [EnumMember(Value = "RESOURCE_ASSIGNMENT_REMOVED")]
        ResourceAssignmentRemoved = 22,

        /// <summary>
        /// Resource install retry required. This may have occurred due to some conditions that resolved,
        /// and hence a retry of the install might succeed. E.g. a scenario where a resource's VPP
        /// license had not become available when we tried to install or schedule for installation,
        /// but became available subsequently. In such cases we may try to retry the install.
        /// </summary>
        [EnumMember(Value = "INSTALL_RETRY_REQUIRED")]
        InstallRetryRequired = 23,

        /// <summary>
        /// Resource configuration changed. This may have occurred in non-version impactful cases
        ///  where resources are not strictly versioned and hence when their configuration changes,
        ///  the version is not changed explicitly. This also happens in cases such as the explicit
        ///  resource_last_modified_time changes at the customer level.
        /// </summary>
        [EnumMember(Value = "RESOURCE_CONFIGURATION_CHANGED")]
        ResourceConfigurationChanged = 24,

        /// <summary>
        /// Resource removal required. This may have occurred due to some conditions that resolved,
        ///  and hence a removal of the resource might need to be made to ensure proper device-side
        ///  state. E.g. a scenario where a resource's install was held off due to say the resource
        ///  wasn't compatible or assigned to a device/user. If the conditions change, we may need
        ///  to remove the resource from the device.
        /// </summary>
        [EnumMember(Value = "RESOURCE_REMOVAL_REQUIRED")]
        ResourceRemovalRequired = 25,

        /// <summary>
        /// Action was removed from device actions due to decryption dependency change
        /// </summary>
        [EnumMember(Value = "ADP_CHANGED")]
        AdpChanged = 26,

        /// <summary>
        /// This reason is used when the action status reason is not found or not determined.
        /// </summary>
        [EnumMember(Value = "REASON_UNDETERMINED")]
        ReasonUndetermined = 27,

        /// <summary>
        /// Action blocked since the target device of the action received NotNow or NoRetryAfter response and waiting to retry again.
        /// </summary>
        [EnumMember(Value = "RETRY_DELIVERY_AFTER_NOT_NOW")]
        RetryDeliveryAfterNotNow = 28, 
    }
}
