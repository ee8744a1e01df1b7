namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Enums
{
    /// <summary>
    /// Device Management Type.
    /// </summary>
    public enum DeviceManagementType
    {
        /// <summary>
        /// Unknown Hmac Management Type.
        /// </summary>
        /// <remarks>
        /// When IsSuccess is false, the response does not carry an MDM, CONTAINER OR THIN_APPS management type 
        /// </remarks>
        UNKNOWN = 0,
        /// <summary>
        /// Represents Enrollment type.
        /// </summary>
        /// <remarks>
        /// When Hmac Management Type is MDM, Server would enroll the into the UEM console and user to complete the enrollment process.
        /// </remarks>
        MDM = 1,
        /// <summary>
        /// Represents Staging type.
        /// </summary>
        /// <remarks>
        /// When the Hmac Management Type is Container, Server would stage the device and
        /// access policies associated with the device are checked and appropriate content is fetched 
        /// </remarks>
        CONTAINER = 2,
        /// <summary>
        /// Represents THIN_APPS type.
        /// </summary>
        /// <remarks>
        /// When Hmac Management Type is THIN_APP and Server would enroll the device as Thin App with ACS
        /// </remarks>
        THIN_APPS = 100
    }
}
