namespace EvviNo.Hub.Win32Agent.Common.FuncResult
{
    /// <summary>
    /// Outcome of an operation: success, or failure with the error the caller reports (a message, a
    /// <see cref="Error.HubErrorResponse"/>, or an <see cref="ErrorInformation"/>).
    /// </summary>
    public class Result
    {
        protected Result(bool isSuccess, object error, ErrorInformation errorInfo)
        {
            IsSuccess = isSuccess;
            Error = error;
            ErrorInfo = errorInfo;
        }

        public bool IsSuccess { get; }

        public bool IsFailure => !IsSuccess;

        public object Error { get; }

        public ErrorInformation ErrorInfo { get; }

        public static Result Ok() => new Result(true, null, null);

        public static Result Fail(object error) => new Result(false, error, error as ErrorInformation);

        public static Result<T> Ok<T>(T value) => new Result<T>(value, true, null, null);

        /// <summary>
        /// A failure that still hands back a value (often an empty one); the value is also the error
        /// the caller reports, e.g. a message.
        /// </summary>
        public static Result<T> Fail<T>(T value) => new Result<T>(value, false, value, value as ErrorInformation);

        public static Result<T> Fail<T>(T value, ErrorInformation errorInfo) => new Result<T>(value, false, errorInfo, errorInfo);

        public static Result<T> Fail<T>(EvviNo.Hub.Win32Agent.Common.Error.ApiErrorResponse apiErrorResponse) => new Result<T>(default, false, apiErrorResponse, new ErrorInformation(apiErrorResponse));
    }

    public class Result<T> : Result
    {
        protected internal Result(T value, bool isSuccess, object error, ErrorInformation errorInfo)
            : base(isSuccess, error, errorInfo)
        {
            Value = value;
        }

        public T Value { get; }
    }
}
