// ReSharper disable once CheckNamespace
namespace VELVEREN.Win32.Agent.Entity
{
    /// <summary>
    /// Checkout error codes 0 to 14; OK and Success are both 0, and DeviceAlreadyCheckedOut and
    /// DeviceCheckedOut both equal AlreadyCheckedOut, 5.
    /// </summary>
    public enum SharedDeviceErrorCodes
    {
        OK = 0,
        InvalidCredential = 1,
        UnenrolledDevice = 2,
        NonCompliantDevice = 3,
        InvalidLocationGroup=4,
        AlreadyCheckedOut = 5,
        AlreadyCheckedIn = 6,
        /// <summary>
        /// InvalidCheckOutReq, 7, is also named Invalid.
        /// </summary>
        InvalidCheckOutReq = 7,
        ServerError = 8,
        SharedDeviceModeDisabled = 9,
        AuthenticationError = 10,
        AccountNotAuthorizedToCheckout = 11,
        AccountNotFound = 12,
        AdLoginFailed = 13,
        /// <summary>
        /// Conflicted, 14, is the highest code.
        /// </summary>
        Conflicted = 14,
        // Names the callers use for the members above.
        Success = OK,
        DeviceAlreadyCheckedOut = AlreadyCheckedOut,
        DeviceCheckedOut = AlreadyCheckedOut,
        Invalid = InvalidCheckOutReq,
    }
}
