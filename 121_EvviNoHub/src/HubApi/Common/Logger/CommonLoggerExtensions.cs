using System;
using Microsoft.Extensions.Logging;

namespace EvviNo.Hub.HubApi.Common.Logger
{
    /// <summary>
    /// Adapts an <see cref="ICommonLogger"/> to <see cref="ILogger{TCategoryName}"/>.
    /// </summary>
    public static class CommonLoggerExtensions
    {
        public static ILogger<T> ToILogger<T>(this ICommonLogger commonLogger) => new CommonLoggerAdapter<T>(commonLogger);

        private sealed class CommonLoggerAdapter<T> : ILogger<T>
        {
            private readonly ICommonLogger commonLogger;

            public CommonLoggerAdapter(ICommonLogger commonLogger) => this.commonLogger = commonLogger;

            public IDisposable BeginScope<TState>(TState state) => null;

            public bool IsEnabled(LogLevel logLevel) => logLevel != LogLevel.None;

            public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
            {
                var message = formatter(state, exception);
                commonLogger.Log(logLevel, exception == null ? message : $"{message} {exception}");
            }
        }
    }
}
