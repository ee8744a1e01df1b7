namespace VELVEREN.Win32.Agent.Entity.Script.Enums
{
    // All Error of the script.
    public enum ScriptErrorCode
    {
        // no error.
        NoError = 0,

        // if script type is not supported.
        ScriptTypeNotSupported,

        // if script not valid or not Base64 encoded.
        ScriptNotValidBase64,

        // if platform type is not supported.
        PlatformTypeNotSupported,

        // if script url is not accessible.
        ScriptNotAccessible,

        // Error in downloading script.
        ScriptDownloadError,

        // Script variable is not valid.
        ErrorWithScriptVariable,

        // Script execution return code not zero.
        ScriptNonSuccessReturnCode,

        // Unknown error occor in script execution.
        UnknownScriptError,
        BlockedScriptUuid,
        ExecutionContextFailed,
        FailedToFetchScript,
        FailedToStartProcess,
        InvalidOutputFileHeader,
        InvalidOutputFilePath,
        InvalidPayloadTypeData,
        InvalidScripData,
        NotApplicable,
        NotApplicableOsType,
        ParameterUpdating_InTemplateFailed,
        ScriptBlockExecutionFailed,
        ScriptMapSave_Failed,
        SignatureMismatch,
        // Names the callers use for the members above.
        None = NoError,
    }
}
