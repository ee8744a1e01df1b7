/*
 * Holds the message texts for remote management registration, unregistration, connection and IPC
 * outcomes. Two placeholder styles appear. Named ones such as {thirdPartyRemoteManagementHostName}
 * must be filled by a name-aware template. Positional {0} ones are filled by string.Format.
 * Passing a named-placeholder text to string.Format throws a FormatException, because it accepts
 * only numeric indexes.
 */
namespace VELVEREN.Win32.Utilities.AdvancedRemoteManagement
{
    public static class RemoteManagementConstants
    {
        public const string RM_UNENROLLMENT_SUCCESSFUL = "Successfully Unregistered EvviNo Assist!";

        public const string RM_UNENROLLMENT_FAILURE = "Failed to Unregister EvviNo Assist.";

        public const string RM_ENROLLMENT_SUCCESSFUL = "Successfully Registered EvviNo Assist with host {thirdPartyRemoteManagementHostName} and environment {thirdPartyRemoteManagementEnvironmentName}.";

        /// <summary>
        /// NoOfAttempts is a named slot, while RM_ENROLLMENT_FAILED below carries a count
        /// positionally as {0}.
        /// </summary>
        public const string RM_ENROLLMENT_FAILURE = "Failed to Register EvviNo Assist. Number of Attempts {NoOfAttempts}.";

        public const string RM_ENROLLMENT_FAILED = "Tried to register EvviNo Assist {0} time. But Failed to Register EvviNo Assist.";

        /// <summary>
        /// The + joins between literals are constant-folded, so the result is still a compile-time
        /// const.
        /// </summary>
        public const string RM_RE_ENROLLMENT_MESSAGE = "EvviNo Assist Registration details doesn't match with console SiteURL." +
            "Registering again WS One Assist with host: name" +
            "{thirdPartyRemoteManagementHostName} and environment: {thirdPartyRemoteManagementEnvironmentName}.";

        public const string RM_ALREADY_ENROLLED = "EvviNo Assist is already registered to host : {thirdPartyRemoteManagementHostName} and environment : {thirdPartyRemoteManagementEnvironmentName}.";

        /// <summary>
        /// The _DEVICE_LOG texts from here down that contain {0} each take one positional value.
        /// </summary>
        public const string RM_Already_ENROLLMENT_DEVICE_LOG = "RM already registered to {0}";

        public const string RM_ENROLLMENT_SUCCESSFUL_DEVICE_LOG = "RM Successfully registered to {0}";

        public const string RM_HOST_EMPTY_DEVICE_LOG = "Site URL empty. RM failed to register";

        public const string RM_ENROLLMENT_UNREGISTERED_DEVICE_LOG = "Successfully Unregistered Remote Management";

        public const string RM_ENROLLMENT_FAILED_DEVICE_LOG = "RM failed to register to {0}";

        public const string RM_FRESH_ENROLLMENET_DEVICE_LOG = "Successfully initiated remote management registration";

        public const string RM_CONNECT_SUCCESSFUL_DEVICE_LOG = "Successfully initiated remote connection";

        public const string RM_CONNECT_FAILURE_DEVICE_LOG = "Failed to initiate remote connection";

        public const string RM_IPC_FAILURE_DEVICE_LOG = "Unable to connect to WS Assist IPC";

        public const string RM_IPC_SUCCESSFUL_DEVICE_LOG = "Successfully, Connected to WS Assist IPC";
    }
}
