using System.Diagnostics.CodeAnalysis;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Exceptions
{
    [ExcludeFromCodeCoverage]
    public class RefreshTokenInvalidGrantException : Exception
    {
        public RefreshTokenInvalidGrantException()
        {
        }

        public RefreshTokenInvalidGrantException(string message)
            : base(message)
        {
        }

        public RefreshTokenInvalidGrantException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
