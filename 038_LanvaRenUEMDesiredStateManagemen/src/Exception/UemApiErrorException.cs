/*
 * Records a failed UEM API call as its HTTP status code and response body alongside the message,
 * and keeps both through runtime serialization. GetObjectData writes them under their property
 * names after the base data, and the protected constructor reads them back under the same names.
 */
using System;
using System.Runtime.Serialization;

namespace LanvaRen.UEM.DesiredStateManagement.Exception
{
    /// <summary>
    /// UEM API error exception.
    /// </summary>
    [Serializable]
    public class UemApiErrorException : DsmServiceException
    {
        public UemApiErrorException(int httpStatusCode, string responseBody, string message)
            : base(message)
        {
            this.HttpStatusCode = httpStatusCode;
            this.ResponseBody = responseBody;
        }

        /// <summary>
        /// The two-argument form leaves the message empty, so the status and body are available
        /// only through the properties.
        /// </summary>
        public UemApiErrorException(int httpStatusCode, string responseBody)
            : this(httpStatusCode, responseBody, string.Empty)
        {
        }

        protected UemApiErrorException(
               SerializationInfo info,
               StreamingContext context) : base(info, context)
        {
            this.HttpStatusCode = info.GetInt32(nameof(this.HttpStatusCode));
            // A body stored as null comes back as an empty string after deserialization.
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
