/*
 * Settings bound from configuration that choose the NLog targets, file location, roll size,
 * archive count, message delimiter and plain-text layout.
 */
using System.Diagnostics.CodeAnalysis;

namespace LanvaRen.UEM.Logging;

[ExcludeFromCodeCoverage]
public sealed class LoggingConfiguration
{
    public string LogPath { get; set; } = "LanvaRen.UEM.Logging.log";

    /// <summary>
    /// In kilobytes. It is multiplied by 1024 when the file target is built, so the default is 20
    /// MB.
    /// </summary>
    public int LogFileRollSize { get; set; } = 20 * 1024;

    public int MaxArchivedFiles { get; set; } = 20;

    public LoggerTypes LoggerType { get; set; } = LoggerTypes.Console;

    public string MessageDelimiter { get; set; } = "|";

    public string Layout { get; set; } = "${longdate:universalTime=true} ${machinename} [${level:uppercase=true:padding=3}] ${logger} ${message} ${exception:format=ToString,StackTrace} ${all-event-properties}";
}
