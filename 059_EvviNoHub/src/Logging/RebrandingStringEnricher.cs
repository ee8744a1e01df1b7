using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Serilog.Core;
using Serilog.Events;
using Serilog.Parsing;

namespace EvviNo.Hub.Logging
{
    /// <summary>
    /// A serilog extension which rebrands all log entries,
    /// replacing the string "EvteTo" with "**".
    /// </summary>
    public class RebrandingStringEnricher : ILogEventEnricher
    {
        const string LegacyString = "evteto";

        /// <summary>
        /// Rebrands the string properties and the message template
        /// of a given log event.
        /// </summary>
        /// <param name="logEvent">Log event to process and rebrand its content.</param>
        /// <param name="propertyFactory">
        /// Factory to generate the LogEventProperty for the
        /// log event.
        /// </param>
        public void Enrich(LogEvent logEvent, ILogEventPropertyFactory propertyFactory)
        {
            if (logEvent == null)
            {
                return;
            }
            List<LogEventProperty> updatedProperties = new List<LogEventProperty>();
            foreach (var property in logEvent.Properties)
            {
                if(property.Value is ScalarValue val)
                {
                    if (val.Value is string str && str.IndexOf(LegacyString, StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        var rebrandedString = GetRebrandedString(str);
                        LogEventProperty updatedProperty = propertyFactory.CreateProperty(property.Key, rebrandedString);
                        updatedProperties.Add(updatedProperty);
                    }
                }
            }
            foreach (var rebrandedProperty in updatedProperties)
            {
                logEvent.AddOrUpdateProperty(rebrandedProperty);
            }
            if (logEvent.MessageTemplate.Text.IndexOf(LegacyString, StringComparison.OrdinalIgnoreCase) >= 0)
            {
                var rebrandedTokens = logEvent.MessageTemplate.Tokens.Select(t => t is TextToken tt ? new TextToken(GetRebrandedString(tt.Text)) : t).ToList();
                MessageTemplate updatedTemplate = new MessageTemplate(rebrandedTokens);
                LogEvent updatedEvent = new LogEvent(logEvent.Timestamp, logEvent.Level, logEvent.Exception, updatedTemplate, logEvent.Properties.Select(p => new LogEventProperty(p.Key, p.Value)));
                UpdateLogEvent(logEvent, updatedEvent);
            }
        }
        private void UpdateLogEvent(LogEvent original, LogEvent updated)
        {
            FieldInfo[] fields = typeof(LogEvent).GetFields(BindingFlags.NonPublic | BindingFlags.Instance);
            foreach (FieldInfo field in fields)
            {
                field.SetValue(original, field.GetValue(updated));
            }
        }

        static string GetRebrandedString(string str)
        {
            if (!string.IsNullOrEmpty(str))
            {
                //regex to replace both upper and lower string 
                str = Regex.Replace(str, LegacyString, "**", RegexOptions.IgnoreCase);
            }
            return str;
        }
    }
}
