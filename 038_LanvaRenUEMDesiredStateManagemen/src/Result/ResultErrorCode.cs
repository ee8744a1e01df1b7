/*
 * Failure categories carried by results, each with a fixed numeric value.
 */
namespace LanvaRen.UEM.DesiredStateManagement.Result
{
    public enum ResultErrorCode
    {
        /// <summary>
        /// NoError is -1 rather than 0, so default(ResultErrorCode), which is 0, means Unknown
        /// instead of success.
        /// </summary>
        NoError = -1,

        Unknown = 0,

        DeviceNotFound = 1,

        UserNotFound = 2,

        InvalidResourceActionInput = 3,

        Unauthorized = 4,

        Forbidden = 5,

        BadRequest = 6,

        DsmFeatureFlagDisabledError = 7,

        UserIsNotOwnerOfDevice = 8,

        ChannelNotFound = 9,

        SeededResourceNotFound = 10,

        DeviceOrChannelNotFound = 11,

        DeviceStateEntitiesLimitExceeded = 12,

        BadGateway = 13,

        OperationNotSupported = 14,

        DeviceNotEnrolled = 15,

        ExceptionOccurred = 16,

        NoSupportedResourceTypeAvailableForDevice = 17,

        CustomerUuidNotFound = 18,

        Conflict = 19,

        ServiceUnavailable = 20,

        GatewayTimeout = 21,

        /// <summary>
        /// Every member has an explicit value, so inserting or reordering members leaves the
        /// existing numbers unchanged.
        /// </summary>
        InternalServerError = 22
    }
}
