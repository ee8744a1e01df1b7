/*
 * Wraps another logger and rewrites structured state before passing it on. For a list of pairs
 * with an {OriginalFormat} entry, it cuts the template at the first configured delimiter. When the
 * configuration is plain-text-file only, it also turns values into strings. It appends the
 * correlation id, service identity and context data, and swaps in a formatter that returns the cut
 * template. Other state goes through unchanged, and every exception is reduced to its innermost
 * cause.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using Microsoft.Extensions.Logging;

namespace LanvaRen.UEM.Logging
{
    internal sealed class UemLogger : ILogger
    {
        private readonly ILogger logger;

        /// <summary>
        /// Shared by all instances. It writes enums by name and drops repeated references in cycles
        /// rather than throwing.
        /// </summary>
        private static readonly JsonSerializerOptions JsonOptions = new()
        {
            ReferenceHandler = ReferenceHandler.IgnoreCycles,
            Converters = { new JsonStringEnumConverter() }
        };

        public UemLogger(ILogger logger)
        {
            this.logger = logger;
        }

        [ExcludeFromCodeCoverage]
        public IDisposable BeginScope<TState>(TState state) => logger.BeginScope(state);

        [ExcludeFromCodeCoverage]
        public bool IsEnabled(LogLevel logLevel) => logger.IsEnabled(logLevel);

        public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
        {
            // GetBaseException returns the innermost exception of the chain, so outer wrappers'
            // messages and stacks are not logged.
            exception = exception?.GetBaseException() ?? exception;

            if (state is IReadOnlyList<KeyValuePair<string, object>> s && TryAddContextDataToState(s, out var newState))
            {
                // The new formatter returns the trimmed template, not a rendered message, so
                // placeholder values reach the output only as properties.
                logger.Log(logLevel, eventId, newState, exception, static (s, _) => FormatState(s));

                return;
            }

            logger.Log(logLevel, eventId, state, exception, formatter);
        }

        private static bool TryAddContextDataToState(IReadOnlyList<KeyValuePair<string, object>> state,
            out IReadOnlyList<KeyValuePair<string, object>> newState)
        {
            newState = state;

            if (HasFormattedMessage(state, out var contextList))
            {
                contextList.AddRange(GetCommonContextData());

                newState = contextList.AsReadOnly();

                return true;
            }

            return false;
        }

        /// <summary>
        /// ToList runs the lazy Select before the flag is returned, so foundFormattedMessage is
        /// already set. Before Initialize the delimiter is null, and IndexOf then throws
        /// ArgumentNullException.
        /// </summary>
        private static bool HasFormattedMessage(IReadOnlyList<KeyValuePair<string, object>> state,
            out List<KeyValuePair<string, object>> contextList)
        {
            var foundFormattedMessage = false;
            var loggingConfig = ConfigurationManager.GetLoggingConfig();

            contextList = state
                .Select(pair =>
                {
                    if (pair.Key == "{OriginalFormat}")
                    {
                        foundFormattedMessage = true;

                        var originalFormat = pair.Value.ToString();
                        // With delimiter |, the template "Saved {Count} | note" becomes "Saved
                        // {Count} " with its trailing space kept. An empty delimiter matches at
                        // index 0 and leaves an empty template.
                        var delimiterIndex = originalFormat.IndexOf(ConfigurationManager.GetMessageDelimiter(), 0, StringComparison.Ordinal);

                        return new KeyValuePair<string, object>(pair.Key,
                            delimiterIndex > -1
                                ? originalFormat.Substring(0, delimiterIndex)
                                : originalFormat);
                    }
                    else if (loggingConfig != null && loggingConfig.LoggerType == LoggerTypes.FilePlainText)

                    {
                        // Only an exact FilePlainText value takes this branch; a LoggerType that
                        // combines it with other flags leaves values as they are. Exceptions use
                        // ToString and everything else becomes JSON, so a string value abc is
                        // stored with its JSON quotes.
                        var key = pair.Key;
                        string value = pair.Value is Exception exception ? exception.ToString() : JsonSerializer.Serialize(pair.Value, JsonOptions);

                        return new KeyValuePair<string, object>(key, value);
                    }

                    return pair;
                })
                .ToList();

            return foundFormattedMessage;
        }

        /// <summary>
        /// Read lazily during AddRange. Reading LogContext.Current creates a context if the flow
        /// has none, so every entry gets a correlation id. Context overrides found in the data are
        /// left out.
        /// </summary>
        static IEnumerable<KeyValuePair<string, object>> GetCommonContextData()
        {
            yield return new KeyValuePair<string, object>("$correlation_id", LogContext.Current.CorrelationId);
            yield return new KeyValuePair<string, object>("$service_name", LogContext.ServiceName);
            yield return new KeyValuePair<string, object>("$service_version", LogContext.ServiceVersion);
            yield return new KeyValuePair<string, object>("$application_name", LogContext.ApplicationName);

            if (LogContext.Current.Data != null)
            {
                foreach (var contextOverride in LogContext.Current.Data)
                {
                    if (contextOverride.Value is not IContextOverride)
                    {
                        yield return contextOverride;
                    }
                }
            }
        }

        private static string FormatState(IReadOnlyList<KeyValuePair<string, object>> state)
        {
            if (state is { Count: > 0 })
            {
                // Used only on state built by HasFormattedMessage, which always contains the
                // {OriginalFormat} key, so First finds it.
                return state.First(static x => x.Key == "{OriginalFormat}").Value.ToString();
            }

            return string.Empty;
        }
    }
}
