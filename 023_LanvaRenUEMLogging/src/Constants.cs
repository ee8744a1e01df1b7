/*
 * Shared property keys, the default log file name and the plain-text layout used by the logging
 * setup.
 */
using System.Diagnostics.CodeAnalysis;

namespace LanvaRen.UEM.Logging;

[ExcludeFromCodeCoverage]
internal static class Constants
{
    internal const string CorrelationId = "$correlation_id";
    internal const string ServiceName = "$service_name";
    internal const string ServiceVersion = "$service_version";
    internal const string ApplicationName = "$application_name";
    /// <summary>
    /// nameof yields "LanvaRen", so the value is "LanvaRen.UEM.Logging.log".
    /// </summary>
    internal const string DefaultFilePath = $"{nameof(LanvaRen)}.UEM.Logging.log";
    internal const string OriginalFormat = "{OriginalFormat}";
    /// <summary>
    /// Each doubled brace in an interpolated string emits a single brace, so this produces
    /// "${longdate:universalTime=true} ${machinename} [${level:uppercase=true:padding=3}] ..." with
    /// the renderers separated by spaces.
    /// </summary>
    internal const string DefaultPlainTextLogFormat = $"${{longdate:universalTime=true}} " +
                                                      $"${{machinename}} " +
                                                      $"[${{level:uppercase=true:padding=3}}] " +
                                                      $"${{logger}} " +
                                                      $"${{message}} " +
                                                      $"${{exception:format=ToString,StackTrace}} " +
                                                      $"${{all-event-properties}}";
}
