namespace LanvaRen.UEM.DesiredStateManagement.Result
{
    /// <summary>
    /// This class is used to share the result of Application Service ex: Device Service Result
    /// of functions
    /// </summary>
    public class Result
    {
        /// <summary>
        /// Prevents a default instance of the <see cref="Result" /> class from being created.
        /// </summary>
        protected Result()
        {
            IsSuccess = true;
            ErrorInfo = ErrorInformation.None;
        }

        /// <summary>
        /// Initializes a failed instance of the <see cref="Result" /> class.
        /// </summary>
        /// <param name="error"></param>
        protected Result(ErrorInformation error)
        {
            ErrorInfo = error;
        }

        /// <summary>Singleton for Ok result</summary>
        public static readonly Result Ok = new Result();

        /// <summary>Gets a value indicating whether this instance is failure.</summary>
        public bool IsFailure => !IsSuccess;

        /// <summary>Gets a value indicating whether this instance is success.</summary>
        public bool IsSuccess { get; }

        /// <summary>Gets the error information of this instance.</summary>
        public ErrorInformation ErrorInfo { get; }

        /// <summary>
        /// Fail implemented
        /// </summary>
        /// <param name="error">Error</param>
        /// <returns>A result object</returns>
        public static Result Fail(ErrorInformation error)
        {
            return new Result(error);
        }

    }
}
