/*
 * Exception that carries an ErrorCodes value. The code survives binary serialization because it is
 * stored as an int by name in GetObjectData and read back in the private deserialization
 * constructor.
 */
#region

using System;
using System.Runtime.Serialization;

#endregion

namespace LanvaRen.UEM.SchemaRegistry.Avro
{
    [Serializable]
    public sealed class SchemaRegistryException : Exception
    {
        public SchemaRegistryException(string message, ErrorCodes errorCode, Exception innerException = null)
            : base(message, innerException)
        {
            ArgCheck.ThrowIfNullOrWhiteSpace(message, nameof(message));
            ArgCheck.ThrowIfNotDefined(errorCode, nameof(errorCode));
            ErrorCode = errorCode;
        }

        private SchemaRegistryException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            ErrorCode = (ErrorCodes)info.GetInt32(nameof(ErrorCode)); // nameof(ErrorCode) = "ErrorCode"
        }

        public ErrorCodes ErrorCode { get; }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // The key written here must stay the same as the key read in the deserialization
            // constructor, or the error code is lost.
            info.AddValue(nameof(ErrorCode), (int)ErrorCode); // nameof(ErrorCode) = "ErrorCode"
            base.GetObjectData(info, context);
        }
    }
}
