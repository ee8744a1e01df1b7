/*
 * An exception that carries an UpdateError category with its message and optional inner exception,
 * so a catcher can record what kind of update failure occurred.
 */
using System;
using System.Runtime.Serialization;

namespace EvviNo.Hub.UpdateManager
{
    [Serializable]
    public sealed class UpdateContextException : Exception
    {
        /// <summary>
        /// Marked NonSerialized and not added in GetObjectData, so an instance rebuilt by the
        /// serialization constructor reports the default ErrorType.
        /// </summary>
        [NonSerialized]
        private readonly UpdateError errorType;

        public UpdateContextException(UpdateError errorType, string message) : base(message)
        {
            this.errorType = errorType;
        }

        public UpdateContextException(UpdateError errorType, string message, Exception inner) : base(message, inner)
        {
            this.errorType = errorType;
        }

        private UpdateContextException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        public UpdateError ErrorType => errorType;

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
        }
    }
}
