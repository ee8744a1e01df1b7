/*
 * Serilog text formatter that writes each event as one header line followed by the rendered
 * message. The header holds the UTC date and time, the process and thread ids and a three-letter
 * level. Message lines after the first, and every line of an attached exception, are indented by
 * 60 spaces so continuation text lines up in one column. Any error while formatting is replaced by
 * a single error line, after whatever part of the entry was already written, rather than thrown.
 */
using System;
using System.Globalization;
using System.IO;
using Serilog.Events;
using Serilog.Formatting;

namespace EvviNo.Hub.SfdAgent.Logging
{
    public class SfdLogFormatter : ITextFormatter
    {
        /// <summary>
        /// Both hold 60; change them together.
        /// </summary>
        private readonly string continuationIndent = new string(' ', 60);
        private const int ContinuationIndentLength = 60;

        public void Format(LogEvent logEvent, TextWriter output)
        {
            try
            {
                // Get log entry date and time
                string logDate = logEvent.Timestamp.UtcDateTime.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
                // Times are in UTC with milliseconds; for example, an event at 14:03:07.25 with
                // offset +02:00 prints 12:03:07.250.
                string logTime = logEvent.Timestamp.UtcDateTime.ToString("HH:mm:ss.fff", CultureInfo.InvariantCulture);

                // Get process and thread IDs
                string processId = logEvent.Properties.TryGetValue("ProcessId", out var pid) ? pid.ToString() : "0";
                string threadId = logEvent.Properties.TryGetValue("ThreadId", out var tid) ? tid.ToString() : "0";

                // Get log level abbreviation
                string level = GetLevelAbbreviation(logEvent.Level);

                // Write the formatted log entry
                output.Write($"{logDate} {logTime} [{processId} : {threadId}] [{level}]   ");
                
                // Format message without timestamp/level prefix
                WriteMessage(logEvent, output);

                // Handle exceptions with proper indentation
                if (logEvent.Exception != null)
                {
                    // The exception's ToString includes its type, message, inner exceptions and
                    // stack trace, and each of those lines is written after the indent.
                    using (var reader = new StringReader(logEvent.Exception.ToString()))
                    {
                        string line;
                        while ((line = reader.ReadLine()) != null)
                        {
                            output.WriteLine(continuationIndent + line);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Fallback formatting if something goes wrong
                output.WriteLine("Error formatting log event: " + ex.Message);
            }
        }

        private static string GetLevelAbbreviation(LogEventLevel level)
        {
            switch (level)
            {
                case LogEventLevel.Verbose: return "VRB";
                case LogEventLevel.Debug: return "DBG";
                case LogEventLevel.Information: return "INF";
                case LogEventLevel.Warning: return "WRN";
                case LogEventLevel.Error: return "ERR";
                case LogEventLevel.Fatal: return "FTL";
                // Any other value uses the first three characters of the level's name.
                default: return level.ToString().Substring(0, 3);
            }
        }

        private void WriteMessage(LogEvent logEvent, TextWriter output)
        {
            // Render the message and clean up null characters
            var message = logEvent.RenderMessage(null).Replace("\0", string.Empty);

            // A blank message still ends the header line.
            if (!string.IsNullOrWhiteSpace(message))
            {
                using (var reader = new StringReader(message))
                {
                    string firstLine = reader.ReadLine();
                    if (firstLine != null)
                    {
                        // The first line continues the header; each following line starts on its
                        // own indented line.
                        output.WriteLine(firstLine);
                        string line;
                        while ((line = reader.ReadLine()) != null)
                        {
                            output.WriteLine(continuationIndent + line);
                        }
                    }
                }
            }
            else
            {
                output.WriteLine();
            }
        }
    }
}
