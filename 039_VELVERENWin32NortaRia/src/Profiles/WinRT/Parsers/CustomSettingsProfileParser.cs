/*
 * Builds a CustomSettingsProfileEntity holding the install and remove settings of a custom
 * settings payload, which the parser helper first flattens into key/value settings. A generic
 * CustomSettings value serves as the fallback for whichever of InstallSettings and RemoveSettings
 * is missing or empty.
 */
using VELVEREN.Win32.Agent.Entity.Profiles;
using VELVEREN.Win32.NortaRia.ProfileEntity.WinRT;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;

namespace VELVEREN.Win32.NortaRia.Profiles.WinRT.Parsers
{
    public class CustomSettingsProfileParser : IProfileParser
    {
        private readonly IParserHelper parserHelper;
        private readonly ILogger<CustomSettingsProfileParser> logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="CustomSettingsProfileParser"/> class.
        /// </summary>
        public CustomSettingsProfileParser(IParserHelper parserHelper, ILogger<CustomSettingsProfileParser> logger)
        {
            this.parserHelper = parserHelper;
            this.logger = logger;
        }

        /// <summary>
        /// Parse xml payload into custom settings entity.
        /// </summary>
        /// <returns>Custom settings profile entity</returns>
        public BaseProfileEntity ParseXml(Characteristic characteristic)
        {
            try
            {
                var customProfileDictionary = parserHelper.GetProfileSettings(characteristic.Payload);
                return GetProfileEntityFromDictionary(customProfileDictionary);
            }
            catch (Exception ex)
            {
                // Failures from the helper or from the mapping are logged and rethrown here.
                logger.LogError(ex, "Unable to parse custom settings profile.");
                throw;
            }
        }

        /// <summary>
        /// Get CustomSettingsProfileEntity from dictionary made up of profile properties as key value pairs.
        /// </summary>
        public BaseProfileEntity GetProfileEntityFromDictionary(IDictionary<string, string> dictionary)
        {
            var customSettingsProfileEntity = new CustomSettingsProfileEntity();
            try
            {
                dictionary.TryGetValue("InstallSettings", out var customSettingsInstall);
                dictionary.TryGetValue("RemoveSettings", out var customSettingsRemove);
                dictionary.TryGetValue("CustomSettings", out var customSettings);

                // For example, with only CustomSettings="S", both install and remove become "S".
                // With InstallSettings="I" and CustomSettings="S", install is "I" and remove is
                // "S". When all three keys are absent, both are null.
                customSettingsProfileEntity.CustomSettingsInstall = string.IsNullOrEmpty(customSettingsInstall) ? customSettings : customSettingsInstall;
                customSettingsProfileEntity.CustomSettingsRemove = string.IsNullOrEmpty(customSettingsRemove) ? customSettings : customSettingsRemove;
            }
            catch (Exception ex)
            {
                // Unlike ParseXml, this catch does not rethrow. A failure such as a null
                // dictionary therefore returns the entity with whatever properties had been set so
                // far.
                logger.LogError(ex, "Unable to fetch custom settings profile.");
            }

            return customSettingsProfileEntity;
        }
    }
}
