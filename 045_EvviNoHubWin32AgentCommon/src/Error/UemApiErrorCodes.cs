namespace EvviNo.Hub.Win32Agent.Common.Error
{
    /// <summary>
    /// The error codes a UEM server API returns in its error body (<see cref="ApiErrorResponse.ErrorCode"/>).
    /// The codes the reassignment handlers name stand with their numbers (1004, 8170, 8175, 8185); the code does
    /// not settle the others, which take the next free numbers.
    /// </summary>
    public enum UemApiErrorCodes
    {
        None = 0,
        HmacFailed = 1004,
        DomainUserAttributeMismatch = 8170,
        AdvanceTieOverSameTargetGroup = 8175,
        ReassignmentPaused = 8185,
        OperationNotAllowedError = 8186,
        DeviceAlreadyExistsInOgAndAssignedToAcceptedUser = 8187,
        NotificationProviderNotEnabled = 8188,
        NotificationSendingFailed = 8189,
        NoCompatibleClonedDeviceFound = 8190,
        DuplicateClonedDeviceFound = 8191,
        ReassignmentFailed = 8192,
        MultipleClonedDevicesFound = 8193,
        UniqueIdMismatchBetweenClientAndServer = 8194,
        DenyDeviceTieOver = 8195,
        DEVICE_ALREADY_ENROLLED = 8196,
        INVALID_USER = 8197
    }
}
