/*
 * Decides whether a log call for a category and level passes. It passes if the current context
 * override enables verbose logging for that category, or if a private logger factory reports the
 * level enabled. That factory is built once from the LogLevel keys of the logging section, and its
 * loggers are cached per category.
 */
using System;
using System.Collections.Concurrent;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace LanvaRen.UEM.Logging;

internal sealed class TargetedLogFilter
{
    private readonly ILoggerFactory innerFactory;
    private readonly IContextOverrideProvider targetedLoggingProvider;
    private readonly ConcurrentDictionary<string, ILogger> cache = new ConcurrentDictionary<string, ILogger>();

    public TargetedLogFilter(IConfigurationSection loggingSection, IContextOverrideProvider targetedLoggingProvider)
    {
        // Each category named under LogLevel gets a minimum of None, so the inner factory reports
        // it disabled at every level. Any other category falls through to InMemoryLogger, which
        // reports every level enabled. With a key Microsoft, Microsoft.Hosting fails this check
        // but MyApp.Worker passes.
        var services = new ServiceCollection();
        services.AddLogging(b =>
        {
            foreach (var child in loggingSection.GetSection("LogLevel").GetChildren())
            {
                b.AddFilter(child.Key, LogLevel.None);
            }

            b.AddProvider(InMemoryProvider.Instance);
        });

        innerFactory = services.BuildServiceProvider().GetRequiredService<ILoggerFactory>();

        this.targetedLoggingProvider = targetedLoggingProvider;
    }

    public bool Filter(string category, LogLevel logLevel)
    {
        // The override is checked first on every call, so it can open categories that the
        // configuration disables. The cache means CreateLogger runs only once per category.
        return targetedLoggingProvider.GetCurrent().IsVerboseEnabled(category)
            || cache.GetOrAdd(category, innerFactory.CreateLogger).IsEnabled(logLevel);
    }

    /// <summary>
    /// Exists only so the inner factory has loggers whose IsEnabled can be filtered; this class
    /// never calls Log on them.
    /// </summary>
    private sealed class InMemoryProvider : ILoggerProvider
    {
        public static ILoggerProvider Instance { get; } = new InMemoryProvider();

        private InMemoryProvider()
        { }

        public ILogger CreateLogger(string categoryName)
        {
            return InMemoryLogger.Instance;
        }

        public void Dispose()
        {
            throw new NotSupportedException();
        }
    }

    private sealed class InMemoryLogger : ILogger
    {
        public static ILogger Instance { get; } = new InMemoryLogger();

        private InMemoryLogger()
        { }

        public IDisposable BeginScope<TState>(TState state)
        {
            throw new NotSupportedException();
        }

        public bool IsEnabled(LogLevel logLevel)
        {
            return true;
        }

        public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
        {
            throw new NotSupportedException();
        }
    }
}
