/*
 * Abstract base for the service's exceptions. Its protected constructors only forward the message,
 * the inner exception or the serialization data. Subclasses such as DsmException,
 * UemApiErrorException and UserManagementServiceApiErrorException add any extra state themselves.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;

namespace LanvaRen.UEM.DesiredStateManagement.Exception
{
    /// <summary>
    /// Service exception.
    /// </summary>
    [ExcludeFromCodeCoverage]
    [Serializable]
    public abstract class DsmServiceException : System.Exception
    {
        protected DsmServiceException(string message, System.Exception innerException)
            : base(message, innerException)
        {
        }

        protected DsmServiceException(string message)
            : base(message)
        {
        }

        protected DsmServiceException(
               SerializationInfo info,
               StreamingContext context)
               : base(info, context)
        { }
    }
}
