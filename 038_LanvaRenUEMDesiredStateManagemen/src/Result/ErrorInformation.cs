/*
 * Describes an operation's outcome as a result code with a reason. It is built either from an
 * explicit code or from a caught exception, whose message becomes the reason. None is one shared
 * instance meaning no error, with an empty reason.
 */
using System;
using System.Net;

namespace LanvaRen.UEM.DesiredStateManagement.Result
{
    public class ErrorInformation
    {
        public ResultErrorCode ErrorCode { get; }

        public HttpStatusCode HttpStatusCode { get; }

        public string Reason { get; }

        public System.Exception Exception { get; }

        public static readonly ErrorInformation None =
            new ErrorInformation(ResultErrorCode.NoError, "");

        public ErrorInformation(ResultErrorCode errorCode, string reason = "")
        {
            this.ErrorCode = errorCode;
            this.Reason = reason;
        }

        /// <summary>
        /// The exception must not be null, because its Message is read at once.
        /// </summary>
        public ErrorInformation(System.Exception exception)
        {
            this.ErrorCode = ResultErrorCode.ExceptionOccurred;
            this.Reason = exception.Message;
            this.Exception = exception;
        }
    }
}
