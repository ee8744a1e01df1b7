/*
 * Exception for a failed user-management service call, holding the HTTP status code and raw
 * response body next to the message. Serialization stores both under their property names after
 * the base data. The protected constructor restores them in the same way, so the two values
 * survive a round trip.
 */
using System;
using System.Runtime.Serialization;

namespace LanvaRen.UEM.DesiredStateManagement.Exception
{
    [Serializable]
    public class UserManagementServiceApiErrorException : DsmServiceException
    {
        public UserManagementServiceApiErrorException(int httpStatusCode, string responseBody, string message)
            : base(message)
        {
            this.HttpStatusCode = httpStatusCode;
            this.ResponseBody = responseBody;
        }

        /// <summary>
        /// Delegates with an empty message; callers read the failure details from HttpStatusCode
        /// and ResponseBody.
        /// </summary>
        public UserManagementServiceApiErrorException(int httpStatusCode, string responseBody)
            : this(httpStatusCode, responseBody, string.Empty)
        {
        }

        protected UserManagementServiceApiErrorException(
               SerializationInfo info,
               StreamingContext context) : base(info, context)
        {
            this.HttpStatusCode = info.GetInt32(nameof(this.HttpStatusCode));
            // A null body written by GetObjectData is restored as an empty string, not null.
            this.ResponseBody = info.GetString(nameof(this.ResponseBody)) ?? string.Empty;
        }

        public int HttpStatusCode { get; private set; }

        public string ResponseBody { get; private set; }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue(nameof(this.HttpStatusCode), this.HttpStatusCode);
            info.AddValue(nameof(this.ResponseBody), this.ResponseBody);
        }
    }
}
