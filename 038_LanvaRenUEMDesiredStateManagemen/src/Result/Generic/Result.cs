namespace LanvaRen.UEM.DesiredStateManagement.Result.Generic
{
    /// <summary>
    /// This is a generic result in order to handle any kind of response to share as a result of an
    /// operation (ex. responses, tuples formed with a response and tasks, only a task, tasks till
    /// certain step in step capsule input param, errors occurred locally vs errors occurred in another
    /// service and the exceptions occurred in local and external services, any entity, list of entities)
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class Result<T> : Result
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Result{T}" /> class.
        /// </summary>
        /// <param name="value">The value.</param>
        protected internal Result(T value)
        {
            Value = value;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Result{T}" /> class.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="errorInformation">The error.</param>
        protected internal Result(T value, ErrorInformation errorInformation) : base(errorInformation)
        {
            Value = value;
        }

        /// <summary>Gets the value.</summary>
        public T Value { get; }

        /// <summary>
        /// Creates a successful result for payload
        /// </summary>
        /// <param name="value">The payload.</param>
        /// <returns>The result for payload</returns>
        public static Result<T> Ok(T value)
        {
            return new Result<T>(value);
        }

        /// <summary>
        /// Creates a failed result with payload
        /// </summary>
        /// <param name="value">The payload.</param>
        /// <param name="error">The error message</param>
        /// <returns></returns>
        public static Result<T> Fail(T value, ErrorInformation error)
        {
            return new Result<T>(value, error);
        }
    }
}
