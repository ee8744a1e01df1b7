/*
 * Message texts for validation and request failures. Entries with {0}, {1} or {2} are composite
 * format strings that callers fill with string.Format; the others are complete as written. The
 * strings are verbatim literals, so any literal brace added to a formatted entry would need
 * doubling, as {{ or }}, or formatting would throw a FormatException.
 */
namespace LanvaRen.UEM.DesiredStateManagement.Result
{
    /// <summary>
    /// All members are const, so their values are compiled into each calling assembly; changing a
    /// text here only takes effect in callers after they are rebuilt.
    /// </summary>
    public static class ErrorMessage
    {
        public const string ResourceUuidAndActionProvidedIsNotValid = @"Resource uuid or action or target provided is not valid.";
        public const string VersionNotProvidedForActionUpdate = @"Version not provided for the resource {0}.";
        /// <summary>
        /// Argument order matters here: the first value is the resource and the second is the
        /// stored version. For example, string.Format with "r1" and 3 produces "...resource r1 does
        /// not match the version (Version : 3) in the action store."
        /// </summary>
        public const string VersionNotValidForTheResource = @"Version provided for the resource {0} does not match the version (Version : {1}) in the action store.";
        public const string VersionMissingForActionUpdate = @"Multiple actions with the same resource uuid and action type exist. Please specify the version.";
        public const string ResourceIsNotEntitledSoOverrideIsNotAllowed = @"Resource {0} is not entitled, so override is not allowed.";
        public const string ResourceTargetMissingForOverride = @"Resource {0} target is missing, so override is not allowed.";
        public const string DeleteRequestIsNotValid = @"Resource uuid or version or target provided is not valid.";
        public const string OverrideActionTypeIsInvalid = @"Override action {0} is not valid for resource type {1}";
        public const string OverrideIsNotOnDevice = @"The Override details do not match on Device {0} for User {1}.";
        public const string OverrideTypeUnknownIsInvalid = @"Override type UNKNOWN is not valid.";
        public const string OverrideResourceShouldHaveVersion = @"Override for Resource Type {0} should have a non empty version.";
        public const string OverrideResourceShouldHaveTarget = @"Override for Resource Type {0} should have a non empty target.";
        public const string OverrideDetailsNotInAnyOverrideOnDevice = @"The override details do not match any overrides on Device {0} for User {1}.";
        public const string DeviceStateEntitiesExceeded = @"Device State Entities limit exceeded.";
        public const string DeviceStateValidationFailedForDevice = @"Device State validation failed for Device {0} and User {1}.";
        public const string DeviceIsNotEnrolled = @"The enrollment status for device {0} and user {1} indicates that the device is not enrolled.";
        /// <summary>
        /// Needs three arguments, in this order: the admin action, the device and the device type.
        /// Supplying fewer than three makes string.Format throw.
        /// </summary>
        public const string AdminActionValidationFailedForDeviceType = @"Admin Action {0} is not valid for Device {1} with Type {2}.";
        public const string DeviceStateDetailsNotFound = @"Device State details not found for Device {0} and User {1}.";
        /// <summary>
        /// Needs three arguments: the action first, then the device, then the user.
        /// </summary>
        public const string DuplicateActionFoundForDeviceAndUser = @"Duplicate action {0} found for Device {1} and User {2}.";
        public const string BadRequest = @"The request was not valid.";
        public const string BadGateway = @"The upstream service did not answer properly.";
        public const string NotFound = @"The device or channel was not found.";
        public const string Unknown = @"An unknown error occurred.";
    }
}
