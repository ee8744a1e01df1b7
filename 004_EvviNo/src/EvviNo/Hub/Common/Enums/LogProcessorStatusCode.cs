namespace EvviNo.Hub.Common.Enums
{
    /// <summary>
    /// Return value for the processed log response
    /// </summary>
    public enum LogProcessorStatusCode
    {
        /// <summary>
        /// Unspecified value received.
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// Input log size is larger than expected
        /// </summary>
        SizeGreaterThanThreshold = 11,

        /// <summary>
        /// Diagnostic handler plugin received log file and is pushing to the server.
        /// </summary>
        InitiatingLogPush = 21,

        /// <summary>
        /// Processed log successfully
        /// </summary>
        Success = 200,

        /// <summary>
        /// The request had bad syntax or was inherently impossible to be satisfied.
        /// </summary>
        BadRequest = 400,

        /// <summary>
        /// The request requires user authentication.
        /// </summary>
        Unauthorized = 401,

        /// <summary>
        /// The server understood the request, but is refusing to fulfill it.
        /// </summary>
        Forbidden = 403,

        /// <summary>
        /// The server does not meet one of the preconditions that the requester put on the request.
        /// </summary>
        PreConditionFailed = 412,

        /// <summary>
        /// The request was well-formed but was unable to be followed due to semantic errors.
        /// </summary>
        UnprocessableEntity = 422,

        /// <summary>
        /// The server is unable to store the representation needed to complete the request.
        /// </summary>
        InsufficientStorage = 507,
        FailedCode = 508,
        // Names the callers use for the members above.
        None = Unknown,
        NONE = Unknown,
        SuccessCode = Success,
        LOG_PUSH_SUCCESS = Success,
        LogUploadStarted = InitiatingLogPush,
        PREPARING_LOGS = InitiatingLogPush,
        LogUploadMaxSize = SizeGreaterThanThreshold,
        ZipFileTooBig = SizeGreaterThanThreshold,
        CLIENT_ERROR = SizeGreaterThanThreshold,
        LogFileMaxSize = InsufficientStorage,
        PreconditionFailed = PreConditionFailed,
        UNDEFINED = FailedCode,
    }
}
