/*
 * Builds a CustomQueryEntity from a custom query payload after the parser helper flattens it into
 * key/value settings. Id is mandatory. String fields are copied when present, numeric and boolean
 * fields are parsed with fallbacks, and enum fields are parsed case-insensitively over preset
 * defaults. Subscribed events are read only for event-triggered queries. A missing Id, a
 * non-positive timeout or an unknown event name raises an exception, which ParseXml logs and
 * rethrows.
 */
using VELVEREN.Win32.Agent.Entity.DeviceSensors;
using VELVEREN.Win32.Agent.Entity.Profiles;
using VELVEREN.Win32.NortaRia.ProfileEntity.WinRT;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VELVEREN.Win32.NortaRia.Profiles.WinRT.Parsers
{
    public class CustomQueryProfileParser : IProfileParser
    {
        /// <summary>
        /// Key of the mandatory query identifier.
        /// </summary>
        private const string Id = "Id";
        /// <summary>
        /// Timeout used when Timeout is missing or is not an integer.
        /// </summary>
        private const int DefaultTimeout = 300;

        private readonly IParserHelper parserHelper;
        private readonly ILogger<CustomQueryProfileParser> logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="CustomQueryProfileParser"/> class.
        /// </summary> 
        public CustomQueryProfileParser(IParserHelper parserHelper, ILogger<CustomQueryProfileParser> logger)
        {
            this.parserHelper = parserHelper;
            this.logger = logger;
        }

        /// <summary>
        /// Maps dictionary to custom query profile entity.
        /// </summary>
        public BaseProfileEntity GetProfileEntityFromDictionary(IDictionary<string, string> customQueryCommandSettings)
        {
            CustomQueryEntity customQueryProfileEntity = new CustomQueryEntity();

            // Id must be present and non-empty. A present but non-numeric Id such as "x1" passes
            // this check and leaves Id at its default value.
            if (!customQueryCommandSettings.ContainsKey(Id) || string.IsNullOrEmpty(customQueryCommandSettings[Id]))
            {
                throw new ArgumentException("Custom Query Id cannot be null or empty");
            }

            if (int.TryParse(customQueryCommandSettings[Id], out int customQueryId))
            {
                customQueryProfileEntity.Id = customQueryId;
            }

            if (customQueryCommandSettings.TryGetValue("Uuid", out var customQueryUuid))
            {
                customQueryProfileEntity.Uuid = customQueryUuid;
            }

            if (customQueryCommandSettings.TryGetValue("QueryType", out var queryType))
            {
                customQueryProfileEntity.QueryType = queryType;
            }

            if (customQueryCommandSettings.TryGetValue("Category", out var customQueryCategory))
            {
                customQueryProfileEntity.Category = customQueryCategory;
            }

            if (customQueryCommandSettings.TryGetValue("AttributeGroup", out var customQueryAttributeGroup))
            {
                customQueryProfileEntity.AttributeGroup = customQueryAttributeGroup;
            }

            if (customQueryCommandSettings.TryGetValue("CommandDefinition", out var customQueryCommandDefinition))
            {
                customQueryProfileEntity.CommandDefinition = customQueryCommandDefinition;
            }

            // MaxLength falls back to 255 when it is missing or not an integer; for example, "abc"
            // gives 255. No bounds are applied to a parsed value.
            customQueryProfileEntity.MaxLength = customQueryCommandSettings.TryGetValue("MaxLength", out var customQueryMaxLengthValue) && int.TryParse(customQueryMaxLengthValue, out int customQueryMaxLength) ? customQueryMaxLength : 255;

            // A missing or non-numeric Timeout gives 300, but a parsed value of 0 or below throws.
            // For example, "x" gives 300 while "0" throws.
            if (customQueryCommandSettings.TryGetValue("Timeout", out var customQueryTimeoutValue) && int.TryParse(customQueryTimeoutValue, out int customQueryTimeout))
            {
                if (customQueryTimeout > 0)
                {
                    customQueryProfileEntity.Timeout = customQueryTimeout;
                }
                else
                {
                    throw new ArgumentException("Timeout should be greater than zero");
                }
            }
            else
            {
                customQueryProfileEntity.Timeout = DefaultTimeout;
            }

            if (customQueryCommandSettings.TryGetValue("ValueDataType", out var customQueryValueDataType))
            {
                customQueryProfileEntity.ValueDataType = customQueryValueDataType;
            }

            // bool.TryParse ignores case. An unparseable value leaves the entity's default in
            // place.
            if (customQueryCommandSettings.TryGetValue("UseAsLookupValue", out var useAsLookupValue) && bool.TryParse(useAsLookupValue, out var result))
            {
                customQueryProfileEntity.UseAsLookupValue = result;
            }

            if (customQueryCommandSettings.TryGetValue("IncludeInSmartGroups", out var customQueryIncludeInSmartGroups) && bool.TryParse(customQueryIncludeInSmartGroups, out bool customQueryIncludeInSmartGroupsValue))
            {
                customQueryProfileEntity.IncludeInSmartGroups = customQueryIncludeInSmartGroupsValue;
            }

            // The System preset holds only when the key is absent. When the key is present but
            // parses neither as a name nor as a number, Enum.TryParse sets the out value to the
            // enum's zero value and replaces the preset. The architecture and sample trigger
            // fields below behave the same way.
            ExecutionContext customQueryExecutionContext = ExecutionContext.System;
            if (customQueryCommandSettings.TryGetValue("ExecutionContext", out var customQueryExecutionContextValue))
            {
                _ = Enum.TryParse(customQueryExecutionContextValue, ignoreCase: true, out customQueryExecutionContext);
            }

            customQueryProfileEntity.ExecutionContext = customQueryExecutionContext;

            ExecutionArchitecture customQueryExecutionArchitecture = ExecutionArchitecture.Default;
            if (customQueryCommandSettings.TryGetValue("ExecutionArchitecture", out var customQueryExecutionArchitectureValue))
            {
                _ = Enum.TryParse(customQueryExecutionArchitectureValue, ignoreCase: true, out customQueryExecutionArchitecture);
            }

            customQueryProfileEntity.ExecutionArchitecture = customQueryExecutionArchitecture;

            CustomQuerySampleTriggerType sampleTrigger = CustomQuerySampleTriggerType.None;
            if (customQueryCommandSettings.TryGetValue("SampleTrigger", out var customQuerySampleTrigger))
            {
                _ = Enum.TryParse(customQuerySampleTrigger, ignoreCase: true, out sampleTrigger);
            }

            customQueryProfileEntity.SampleTrigger = sampleTrigger;

            List<CustomQueryEvent> subscribedEvents = new List<CustomQueryEvent>();
            // Events are read only when SampleTrigger is Event. Otherwise the list stays empty
            // even if SubscribedEvents is set.
            if (customQueryProfileEntity.SampleTrigger == CustomQuerySampleTriggerType.Event && customQueryCommandSettings.TryGetValue("SubscribedEvents", out var subscribedEventList))
            {
                // Empty entries from repeated commas are dropped and names are trimmed. Enum.Parse
                // is case-sensitive here and throws on an unknown name, so a name that differs
                // only in case fails the whole parse.
                subscribedEvents = subscribedEventList.Split(',')
                .Where(subscribedEvent => !string.IsNullOrEmpty(subscribedEvent))
                .Select(subscribedEvent => (CustomQueryEvent)Enum.Parse(typeof(CustomQueryEvent), subscribedEvent.Trim()))
                .ToList();
            }

            customQueryProfileEntity.SubscribedEvents = subscribedEvents;

            return customQueryProfileEntity;
        }

        /// <summary>
        /// Parse payload xml to CustomQueryProfileEntity.
        /// </summary>
        public BaseProfileEntity ParseXml(Characteristic characteristic)
        {
            try
            {
                IDictionary<string, string> parserResult = this.parserHelper.GetProfileSettings(characteristic.Payload);
                // Exceptions from the mapping, including the ArgumentExceptions above, are logged
                // and rethrown.
                return GetProfileEntityFromDictionary(parserResult);
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Unable to parse custom query profile.");
                throw;
            }
        }
    }
}
