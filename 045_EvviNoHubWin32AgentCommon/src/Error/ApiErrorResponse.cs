namespace EvviNo.Hub.Win32Agent.Common.Error
{
    /// <summary>
    /// The error body a server API returns with a failed request; read for its message.
    /// </summary>
    public class ApiErrorResponse
    {
        public string Message { get; set; }

        /// <summary>The server's error code.</summary>
        public int ErrorCode { get; set; }

        public UemApiErrorCodes GetErrorCode() => (UemApiErrorCodes)ErrorCode;
    }
}
