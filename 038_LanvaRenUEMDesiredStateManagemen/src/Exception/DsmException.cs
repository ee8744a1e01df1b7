/*
 * Concrete, serializable DsmServiceException that carries only a message and an optional inner
 * exception. All three constructors pass their arguments straight to the base, including the
 * protected one used during deserialization.
 */
using System;
using System.Runtime.Serialization;

namespace LanvaRen.UEM.DesiredStateManagement.Exception
{
    /// <summary>
    /// DSM exception.
    /// </summary>
    [Serializable]
    public class DsmException : DsmServiceException
    {
        public DsmException(string message, System.Exception innerException)
            : base(message, innerException)
        {
        }

        public DsmException(string message)
           : base(message)
        {
        }

        protected DsmException(
               SerializationInfo info,
               StreamingContext context)
               : base(info, context)
        { }
    }
}
