/*
 * Wires the UEM logger into a logging builder. AddUemLogger wraps a provider, an NLog provider by
 * default, and applies the NLog configuration. AddFilters installs a filter that asks
 * TargetedLogFilter about each category and level.
 */
using System.Diagnostics.CodeAnalysis;
using LanvaRen.UEM.Logging;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using NLog.Extensions.Logging;

namespace LanvaRen.UEM.Logging;

[ExcludeFromCodeCoverage]
internal static class LoggingBuilderExtensions
{
    internal static ILoggingBuilder AddUemLogger(this ILoggingBuilder loggingBuilder,
        LoggingConfiguration loggingConfiguration)
    {
        return loggingBuilder.AddUemLogger(loggingConfiguration, new NLogLoggerProvider());
    }

    internal static ILoggingBuilder AddUemLogger(this ILoggingBuilder loggingBuilder, LoggingConfiguration loggingConfiguration,
        ILoggerProvider loggerProvider)
    {
        loggingBuilder.AddProvider(new UemLoggerProvider(loggerProvider));
        // Initialize replaces the global NLog configuration and the stored delimiter, so a later
        // call changes them for every logger already created.
        ConfigurationManager.Initialize(loggingConfiguration);

        return loggingBuilder;
    }

    internal static ILoggingBuilder AddFilters(this ILoggingBuilder loggingBuilder, IConfigurationSection loggingConfigurationSection)
    {
        var targetedLogFilter = new TargetedLogFilter(loggingConfigurationSection, VersionedContextOverrideProvider.Instance);

        // The provider-name argument is ignored, so the same decision applies to every provider.
        return loggingBuilder.AddFilter((_, c, l) => targetedLogFilter.Filter(c, l));
    }
}
