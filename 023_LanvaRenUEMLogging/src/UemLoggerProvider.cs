/*
 * Wraps every logger from an inner provider in a UemLogger and forwards disposal to that provider.
 */
using System.Diagnostics.CodeAnalysis;
using Microsoft.Extensions.Logging;

namespace LanvaRen.UEM.Logging
{
    [ExcludeFromCodeCoverage]
    internal sealed class UemLoggerProvider : ILoggerProvider
    {
        private readonly ILoggerProvider loggerProvider;

        public UemLoggerProvider(ILoggerProvider loggerProvider)
        {
            this.loggerProvider = loggerProvider;
        }

        public ILogger CreateLogger(string categoryName)
        {
            // Each call makes a new UemLogger around whatever the inner provider returns.
            return new UemLogger(loggerProvider.CreateLogger(categoryName));
        }

        public void Dispose() => loggerProvider.Dispose();
    }
}
