using System;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Client
{
    /// <summary>
    /// A failed API call: a missing required parameter (400) or a non-success HTTP status.
    /// </summary>
    public class ApiException : Exception
    {
        public ApiException(int errorCode, string message) : base(message)
        {
            ErrorCode = errorCode;
        }

        /// <summary>The HTTP status code of the failure.</summary>
        public int ErrorCode { get; }
    }
}
