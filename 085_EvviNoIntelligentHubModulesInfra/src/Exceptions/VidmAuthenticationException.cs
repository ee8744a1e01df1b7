/*
 * Exception type with only the three standard constructors and no extra state, so handlers
 * distinguish it by type alone; coverage tools skip it.
 */
using System.Diagnostics.CodeAnalysis;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Exceptions
{
    [ExcludeFromCodeCoverage]
    public class VidmAuthenticationException : Exception
    {
        public VidmAuthenticationException()
        {
        }

        public VidmAuthenticationException(string message)
            : base(message)
        {
        }

        public VidmAuthenticationException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
