/*
 * Exception that carries an UpdateError along with its message, so a catcher can tell which kind
 * of update failure occurred.
 */
using System;
using System.Runtime.Serialization;

namespace EvviNo.Hub.UpdateManager
{
    [Serializable]
    public sealed class UpdateContextException : Exception
    {
        /// <summary>
        /// The serialization constructor does not restore this field, and GetObjectData adds
        /// nothing, so only the base Exception data is serialized.
        /// </summary>
        [NonSerialized]
        readonly UpdateError errorType;

        public UpdateContextException(UpdateError errorType, string message)
            : base(message)
        {
            this.errorType = errorType;
        }

        public UpdateContextException(UpdateError errorType, string message, Exception inner)
            : base(message, inner)
        {
            this.errorType = errorType;
        }

        private UpdateContextException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public UpdateError ErrorType => this.errorType;

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
        }
    }
}
