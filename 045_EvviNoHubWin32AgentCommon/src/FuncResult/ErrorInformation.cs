namespace EvviNo.Hub.Win32Agent.Common.FuncResult
{
    /// <summary>
    /// Why an operation failed: a code and a reason.
    /// </summary>
    public class ErrorInformation
    {
        public ErrorInformation(ResultErrorCode errorCode, string reason)
        {
            ErrorCode = errorCode;
            Reason = reason;
        }

        public ErrorInformation(ResultErrorCode errorCode)
            : this(errorCode, null)
        {
        }

        public ErrorInformation(EvviNo.Hub.Win32Agent.Common.Error.ApiErrorResponse apiErrorResponse)
            : this(ResultErrorCode.General, apiErrorResponse?.Message)
        {
            ApiErrorResponse = apiErrorResponse;
        }

        public ResultErrorCode ErrorCode { get; }

        public string Reason { get; }

        /// <summary>The server's error body, when the failure came from a server API.</summary>
        public EvviNo.Hub.Win32Agent.Common.Error.ApiErrorResponse ApiErrorResponse { get; }

        public override string ToString() => $"{ErrorCode}: {Reason}";
    }
}
