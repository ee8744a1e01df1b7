/*
 * Builds a DemProfileEntity from a payload by copying each settings key onto the public property
 * with the same name through reflection. ParseXml fetches the settings through IParserHelper and
 * delegates to GetProfileEntityFromDictionary. Failures are logged and rethrown instead of
 * producing a partially filled entity.
 */
using VELVEREN.Win32.Agent.Entity.Profiles;
using VELVEREN.Win32.NortaRia.ProfileEntity.WinRT;
using VELVEREN.Win32.Utilities.Extensions;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;

namespace VELVEREN.Win32.NortaRia.Profiles.Parsers
{
    /// <summary>
    /// DemProfileParser - Class to Parse Dem Profile.
    /// </summary>
    public class DemProfileParser : IProfileParser
    {
        private readonly IParserHelper parserHelper;
        private readonly ILogger<DemProfileParser> logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="DemProfileParser"/> class.
        /// </summary>
        /// <param name="parserHelper">Parser Helper.</param>
        /// <param name="logger">Logger.</param>
        public DemProfileParser(IParserHelper parserHelper, ILogger<DemProfileParser> logger)
        {
            this.parserHelper = parserHelper;
            this.logger = logger;
        }

        /// <inheritdoc/>
        public BaseProfileEntity ParseXml(Characteristic characteristic)
        {
            BaseProfileEntity profileEntity;
            try
            {
                IDictionary<string, string> dictionary = this.parserHelper.GetProfileSettings(characteristic.Payload);
                profileEntity = this.GetProfileEntityFromDictionary(dictionary);
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Unable to Parse User Data Profile.");
                throw;
            }

            return profileEntity;
        }

        /// <summary>
        /// Get Profile Entity from Dictionary.
        /// </summary>
        /// <param name="dictionary">The Dictionary.</param>
        /// <returns>A Profile Entity Entity.</returns>
        public BaseProfileEntity GetProfileEntityFromDictionary(IDictionary<string, string> dictionary)
        {
            DemProfileEntity demProfileEntity = new ();

            // Payload entries with no matching property, or with a null value, are dropped.
            // Properties whose keys are absent keep their defaults.
            foreach (string key in dictionary.Keys)
            {
                string value = dictionary[key];
                // The lookup matches public property names exactly, including case, so a key that
                // differs only in letter case is treated as unmatched.
                var property = demProfileEntity.GetType()
                    .GetProperty(key);
                if (property is not null && value is not null)
                {
                    // The string is converted to the property's declared type by
                    // GenericExtension.ConvertTo. If that throws, any properties already set are
                    // discarded with the entity when ParseXml rethrows.
                    object propertyValue = GenericExtension.ConvertTo(value, property.PropertyType);
                    property.SetValue(demProfileEntity, propertyValue);
                }
            }

            return demProfileEntity;
        }
    }
}
