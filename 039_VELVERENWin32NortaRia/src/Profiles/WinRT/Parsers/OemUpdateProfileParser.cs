/*
 * Fills an OemUpdateProfileEntity by reflection, so any settings key that matches one of its
 * public property names is copied without a per-key mapping. ParseXml logs the raw payload at
 * debug level, gets a dictionary from the injected IParserHelper and passes it to
 * GetProfileEntityFromDictionary. Any exception from either step is logged and rethrown.
 */
namespace VELVEREN.Win32.NortaRia.Profiles.WinRT.Parsers
{
    using System;
    using System.Collections.Generic;
    using Microsoft.Extensions.Logging;
    using VELVEREN.Win32.NortaRia.ProfileEntity.WinRT;
    using VELVEREN.Win32.Agent.Entity.Profiles;

    public class OemUpdateProfileParser : IProfileParser
    {
        private readonly IParserHelper parserHelper;

        private readonly ILogger<OemUpdateProfileParser> logger;

        public OemUpdateProfileParser(IParserHelper parserHelper, ILogger<OemUpdateProfileParser> logger)
        {
            this.parserHelper = parserHelper;
            this.logger = logger;
        }

        /// <summary>
        /// Parses the xml.
        /// </summary>
        /// <param name="characteristic">The command setting.</param>
        /// <returns></returns>
        public BaseProfileEntity ParseXml(Characteristic characteristic)
        {
            BaseProfileEntity oemUpdateProfileEntity;
            try
            {
                this.logger.LogDebug("Payload {Payload}", characteristic.Payload);
                var profileSettings = this.parserHelper.GetProfileSettings(characteristic.Payload);
                oemUpdateProfileEntity = this.GetProfileEntityFromDictionary(profileSettings);
            }
            catch (Exception e)
            {
                this.logger.LogError(e, "Unable to parse oem profile");
                throw;
            }

            return oemUpdateProfileEntity;
        }

        public BaseProfileEntity GetProfileEntityFromDictionary(IDictionary<string, string> dictionary)
        {
            var oemUpdateProfileEntity = new OemUpdateProfileEntity();
            // Keys with no property of exactly the same name (GetProperty matches
            // case-sensitively) are ignored, as are null values, which leave the property at the
            // entity's default.
            foreach (string setting in dictionary.Keys)
            {
                var settingValue = dictionary[setting];
                var propertyInfo = oemUpdateProfileEntity.GetType().GetProperty(setting);
                if (propertyInfo != null && settingValue != null)
                {
                    // Converts the string to the property's type, e.g. "3" to 3 for an int
                    // property or "True" to true for a bool; a string that cannot be converted
                    // throws, which has no catch here and so reaches ParseXml.
                    var value = Convert.ChangeType(settingValue, propertyInfo.PropertyType);
                    propertyInfo.SetValue(oemUpdateProfileEntity, value);
                }
            }

            return oemUpdateProfileEntity;
        }
    }
}
