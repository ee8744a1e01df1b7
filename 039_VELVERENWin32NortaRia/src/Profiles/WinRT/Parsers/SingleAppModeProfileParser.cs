/*
 * Extracts the name of the application for single-app mode from a profile payload into a
 * SingleAppModeProfileEntity. ParseXml gets a settings dictionary from the injected IParserHelper
 * and passes it to GetProfileEntityFromDictionary, which copies the ApplicationName entry.
 * Failures in either method are logged and rethrown.
 */
namespace VELVEREN.Win32.NortaRia.Profiles.WinRT.Parsers
{
    using System;
    using System.Collections.Generic;
    using Microsoft.Extensions.Logging;
    using VELVEREN.Win32.NortaRia.ProfileEntity.WinRT;
    using VELVEREN.Win32.Agent.Entity.Profiles;

    /// <summary> 
    /// SingleAppMode profile.
    /// </summary> 
    public class SingleAppModeProfileParser : IProfileParser
    {
        private readonly IParserHelper parserHelper;

        private readonly ILogger<SingleAppModeProfileParser> logger;

        public SingleAppModeProfileParser(IParserHelper parserHelper, ILogger<SingleAppModeProfileParser> logger)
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
            try
            {
                var profileSettings = this.parserHelper.GetProfileSettings(characteristic.Payload);
                return this.GetProfileEntityFromDictionary(profileSettings);
            }
            catch (Exception e)
            {
                this.logger.LogError(e, "Unable to parse single app mode profile.");
                throw;
            }
        }

        public BaseProfileEntity GetProfileEntityFromDictionary(IDictionary<string, string> dictionary)
        {
            var intelCloudProfile = new SingleAppModeProfileEntity();
            try
            {
                // A missing ApplicationName leaves the property null, and an empty name is stored
                // as given.
                dictionary.TryGetValue("ApplicationName", out var value);
                intelCloudProfile.ApplicationName = value;
            }
            catch (Exception exception)
            {
                // Rethrown after logging, so a failure reached through ParseXml is logged here and
                // again there.
                this.logger.LogError(exception, "unable to fetch single app mode profile.");
                throw;
            }

            return intelCloudProfile;
        }
    }
}
