/*
 * Renders each Serilog event as a text record: the UTC date and time with milliseconds,
 * zero-padded process and thread ids, a three-letter level, an optional bracketed correlation id,
 * and then the message with its source context appended. Further lines of a multiline message, and
 * every line of an attached exception, are indented by 60 spaces so that they sit apart from the
 * header columns. Format passes the source context to WriteMessage through a small properties
 * object. Any exception raised while formatting is caught and written as a single error line
 * instead of propagating.
 */
using Serilog.Events;
using Serilog.Formatting;
using System;
using System.IO;
using System.Linq;

namespace EvviNo.Hub.Logging
{
    public class HubLogFormatter : ITextFormatter
    {
        /// <summary>
        /// Width of the indent placed before the continuation lines of messages and exceptions.
        /// </summary>
        private const int ErrorIndent = 60;

        private readonly string exceptionIndent = new string(' ', ErrorIndent);

        public void Format(LogEvent logEvent, TextWriter output)
        {
            try
            {
                var timestamp = logEvent.Timestamp.UtcDateTime.ToString("yyyy-MM-dd");
                var time = logEvent.Timestamp.UtcDateTime.ToString("HH:mm:ss.fff");

                // Missing ids default to "0", and every id is left-padded to five digits, so
                // thread 42 prints as 00042; longer values are not truncated.
                string threadId = (logEvent.Properties.FirstOrDefault(p => p.Key == "ThreadId").Value?.ToString() ?? "0").PadLeft(5, '0');
                string processId = (logEvent.Properties.FirstOrDefault(p => p.Key == "ProcessId").Value?.ToString() ?? "0").PadLeft(5, '0');
                string sourceContext = logEvent.Properties.FirstOrDefault(p => p.Key == "SourceContext").Value?.ToString() ?? string.Empty;
                var properties = new HubLogFormatterProperties()
                {
                    SourceContext = sourceContext
                };
                var level = GetLevelAbbreviation(logEvent.Level);

                string correlationId = logEvent.Properties.FirstOrDefault(p => p.Key == "CorrelationId").Value?.ToString() ?? string.Empty;

                // Tabs separate the header fields; no newline is written here, so the message
                // continues on the same line.
                output.Write($"{timestamp} {time} [{processId} : {threadId}]\t[{level}]\t");
                // Write correlationId based on availability in the log event
                output.Write(!string.IsNullOrEmpty(correlationId) ? $"[{correlationId}]\t" : string.Empty);

                WriteMessage(logEvent, output, properties);

                if (logEvent.Exception != null)
                {
                    // The exception text, including its stack trace, is split line by line so that
                    // each line gets the same indent.
                    using var reader = new StringReader(logEvent.Exception.ToString());

                    string currentLineToWrite = string.Empty;
                    while ((currentLineToWrite = reader.ReadLine()) != null)
                    {
                        output.WriteLine(exceptionIndent + currentLineToWrite);
                    }
                }
            }
            catch (Exception ex)
            {
                // Anything already written for this event stays in the output, so the error note
                // can follow a partial record.
                output.WriteLine("Error formatting log event: " + ex.Message);
            }
        }

        private void WriteMessage(LogEvent logEvent, TextWriter output, HubLogFormatterProperties formatterProperties)
        {
            // to remove dangling null char to be processed by fluentd
            string message = logEvent.RenderMessage().Replace("\0", string.Empty);

            // An empty or whitespace-only message writes just a newline, so the record still ends
            // but shows no source context.
            if (!string.IsNullOrWhiteSpace(message))
            {
                // Formatting multiline messages to have same alignment
                using var reader = new StringReader(message);
                var firstLine = reader.ReadLine();
                if (firstLine != null)
                {
                    // The source context is appended only to the first line; later lines are
                    // indented without it.
                    output.WriteLine(firstLine + " [" + formatterProperties.SourceContext + "]");
                    string currentLine = string.Empty;
                    while ((currentLine = reader.ReadLine()) != null)
                    {
                        output.WriteLine(exceptionIndent + currentLine);
                    }
                }
            }
            else
            {
                output.WriteLine();
            }
        }

        private static string GetLevelAbbreviation(LogEventLevel level)
        {
            return level switch
            {
                LogEventLevel.Verbose => "VRB",
                LogEventLevel.Debug => "DBG",
                LogEventLevel.Information => "INF",
                LogEventLevel.Warning => "WRN",
                LogEventLevel.Error => "ERR",
                LogEventLevel.Fatal => "FTL",
                _ => level.ToString().Substring(0, 3)
            };
        }
    }

    /// <summary>
    /// Carries values from Format to WriteMessage; the formatter sets and reads only SourceContext.
    /// </summary>
    internal class HubLogFormatterProperties
    {
        public string SourceContext { get; set; }
        public string CorrelationId { get; set; }
    }
}
