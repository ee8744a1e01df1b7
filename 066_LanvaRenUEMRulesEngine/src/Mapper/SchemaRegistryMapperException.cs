/*
 * Application exception carrying a SchemaRegistryMapperErrorCodes value, which serialization
 * stores as an integer under the "ErrorCode" key and the protected constructor reads back from
 * that same key.
 */
using System;
using System.Runtime.Serialization;

using EnsureThat;

namespace LanvaRen.UEM.RulesEngine.Mapper
{
    [Serializable]
    public class SchemaRegistryMapperException : ApplicationException
    {
        public SchemaRegistryMapperException(string message, SchemaRegistryMapperErrorCodes errorCode,
            Exception innerException = default(Exception))
            : base(message, innerException)
        {
            // Runs after the base constructor and throws through EnsureThat when the message is
            // null, empty or whitespace.
            Ensure.That(message).IsNotNullOrWhiteSpace();
            ErrorCode = errorCode;
        }

        protected SchemaRegistryMapperException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            ErrorCode = (SchemaRegistryMapperErrorCodes)info.GetInt32("ErrorCode");
        }

        public SchemaRegistryMapperErrorCodes ErrorCode { get; }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("ErrorCode", (int)ErrorCode);
            base.GetObjectData(info, context);
        }
    }
}
