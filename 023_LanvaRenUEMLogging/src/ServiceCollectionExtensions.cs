/*
 * Registers UEM logging on a service collection. It adds the shared context override provider as a
 * singleton, then a logging setup that removes existing providers, adds the targeted filter and
 * adds the UEM logger. The two overloads differ only in whether the inner provider is a new
 * NLogLoggerProvider or one supplied by the caller.
 */
using System.Diagnostics.CodeAnalysis;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using NLog.Extensions.Logging;

namespace LanvaRen.UEM.Logging;

[ExcludeFromCodeCoverage]
public static class ServiceCollectionExtensions
{
    public static IServiceCollection AddUemLogging(this IServiceCollection services, IConfigurationSection loggingConfigurationSection)
    {
        return services.AddSingleton<IContextOverrideProvider>(_ => VersionedContextOverrideProvider.Instance)
            .AddLogging(loggingBuilder =>
            {
                // AddLogging runs this delegate straight away, so the NLog configuration is
                // applied during registration. The same section supplies the LogLevel children for
                // the filter and the properties bound into LoggingConfiguration. It therefore
                // needs at least one bound value, or Get yields null for Initialize.
                loggingBuilder
                    .ClearProviders()
                    .AddFilters(loggingConfigurationSection)
                    .AddUemLogger(loggingConfigurationSection.Get<LoggingConfiguration>(),
                        new NLogLoggerProvider());
            });
    }

    public static IServiceCollection AddUemLogging(this IServiceCollection services,
        IConfigurationSection loggingConfigurationSection, ILoggerProvider loggerProvider)
    {
        return services.AddSingleton<IContextOverrideProvider>(_ => VersionedContextOverrideProvider.Instance)
            .AddLogging(loggingBuilder =>
            {
                loggingBuilder
                    .ClearProviders()
                    .AddFilters(loggingConfigurationSection)
                    .AddUemLogger(loggingConfigurationSection.Get<LoggingConfiguration>(), loggerProvider);
            });
    }
}
