/*
 * Lists the status codes numbered 0 to 23, where 0 means success and every other value names a
 * failure: COM setup, bitness, arguments, pipe or session handles, user SID or key, process
 * identity, memory, data reading or encoding, XML, policy type, key, internal state, or settings
 * package creation.
 */
namespace VELVEREN.Win32.BaselineGPO.Model
{
    public enum UemBaselineStatusCode
    {
        Success = 0,
        /// <summary>
        /// Every nonzero value is a failure, so a check against Success alone separates success
        /// from all errors.
        /// </summary>
        ErrorInitializingCom = 1,
        InvalidBitness = 2,
        InvalidArgs = 3,
        InvalidPipeHandleValue = 4,
        InvalidPipeHandle = 5,
        InvalidSessionIdValue = 6,
        InvalidSessionId = 7,
        ErrorDeterminingUserSid = 8,
        ErrorOpeningUserKey = 9,
        InvalidProcessIdentity = 10,
        ErrorPipeServerPid = 11,
        ErrorServiceCheck = 12,
        ErrorPipeOwner = 13,
        ErrorOutOfMemory = 14,
        ErrorNoData = 15,
        ErrorReadingData = 16,
        ErrorDataEncoding = 17,
        InvalidXml = 18,
        InvalidPolicyType = 19,
        InvalidKey = 20,
        InvalidInternalState = 21,
        InvalidXmlAction = 22,
        ErrorCreatingSettingsPackage = 23
    }
}
