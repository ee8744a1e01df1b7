using System.Diagnostics.CodeAnalysis;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Exceptions
{
    [ExcludeFromCodeCoverage]
    public class InvalidSuiteTokenException : Exception
    {
        public InvalidSuiteTokenException()
        {
        }

        public InvalidSuiteTokenException(string message)
            : base(message)
        {
        }

        public InvalidSuiteTokenException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
