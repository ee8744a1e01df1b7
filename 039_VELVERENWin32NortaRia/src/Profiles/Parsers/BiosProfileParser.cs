/*
 * Builds a BiosProfileEntity from a payload by matching each settings key to a public property of
 * the same name through reflection. ParseXml gets the key-value settings from IParserHelper and
 * passes them to GetProfileEntityFromDictionary. Any exception is logged and rethrown, so a failed
 * parse never returns a value.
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
    /// BiosProfileParser Class to Parse Bios Profile.
    /// </summary>
    public class BiosProfileParser : IProfileParser
    {
        private readonly IParserHelper parserHelper;
        private readonly ILogger<BiosProfileParser> logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="BiosProfileParser"/> class.
        /// </summary>
        /// <param name="parserHelper">Parser Helper.</param>
        /// <param name="logger">Logger.</param>
        public BiosProfileParser(IParserHelper parserHelper, ILogger<BiosProfileParser> logger)
        {
            this.parserHelper = parserHelper;
            this.logger = logger;
        }

        /// <inheritdoc/>
        public BaseProfileEntity ParseXml(Characteristic characteristic)
        {
            BaseProfileEntity profileEntity = null;
            try
            {
                IDictionary<string, string> dictionary = this.parserHelper.GetProfileSettings(characteristic.Payload);
                profileEntity = this.GetProfileEntityFromDictionary(dictionary);
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Unable to parse Bios profile.");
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
            BiosProfileEntity groupPolicyProfileEntity = new ();
            // A key with no matching property, or with a null value, is skipped without error and
            // leaves that property at its default. An empty dictionary therefore yields an
            // all-default entity.
            foreach (string key in dictionary.Keys)
            {
                string value = dictionary[key];
                // GetProperty called with just a name matches public properties by exact case, so
                // a key "setting" does not set a property named "Setting".
                var property = groupPolicyProfileEntity.GetType()
                    .GetProperty(key);
                if (property is not null && value is not null)
                {
                    // Conversion to the property's declared type is left to
                    // GenericExtension.ConvertTo. Any exception it throws ends the loop and is
                    // logged and rethrown by ParseXml's catch.
                    object propertyValue = GenericExtension.ConvertTo(value, property.PropertyType);
                    property.SetValue(groupPolicyProfileEntity, propertyValue);
                }
            }

            return groupPolicyProfileEntity;
        }
    }
}
