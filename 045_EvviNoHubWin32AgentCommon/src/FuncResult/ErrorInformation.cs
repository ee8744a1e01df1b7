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

        public ResultErrorCode ErrorCode { get; }

        public string Reason { get; }

        public override string ToString() => $"{ErrorCode}: {Reason}";
    }
}
