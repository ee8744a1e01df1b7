/*
 * Builds an IntelCloudProfileEntity carrying a client id, user name, password, device id and
 * service URL from a profile payload. ParseXml obtains a dictionary of settings from the injected
 * IParserHelper and hands it to GetProfileEntityFromDictionary; a helper failure is logged and
 * rethrown. Each of the five keys is optional at this stage: a missing key logs a warning naming
 * only the key and leaves its property null.
 */
namespace VELVEREN.Win32.NortaRia.Profiles.WinRT.Parsers
{
    using System;
    using Microsoft.Extensions.Logging;
    using VELVEREN.Win32.NortaRia.ProfileEntity.WinRT;
    using EvviNo.Hub.Win32Agent.Common.Util;
    using VELVEREN.Win32.Agent.Entity.Profiles;

    /// <summary> 
    /// Intel cloud profile.
    /// </summary> 
    public class IntelChipToCloudProfileParser : IProfileParser
    {
        private readonly IParserHelper parserHelper;

        private readonly ILogger<IntelChipToCloudProfileParser> logger;

        public IntelChipToCloudProfileParser(IParserHelper parserHelper, ILogger<IntelChipToCloudProfileParser> logger)
        {
            // Both dependencies are passed through Enforce.NotNull before they are stored.
            Enforce.NotNull(parserHelper, nameof(parserHelper));
            Enforce.NotNull(logger, nameof(logger));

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
                this.logger.LogError(e, "Unable to parse intel chip to cloud profile.");
                throw;
            }
        }

        public BaseProfileEntity GetProfileEntityFromDictionary(
            System.Collections.Generic.IDictionary<string, string> dictionary)
        {
            var intelCloudProfile = new IntelCloudProfileEntity();
            try
            {
                // The warning text carries only the key name, never a value, and the property is
                // assigned even on a miss because TryGetValue has set value to null.
                if (!dictionary.TryGetValue("ClientId", out string value))
                {
                    this.logger.LogWarning("Unable to fetch ClientId");
                }

                intelCloudProfile.ClientId = value;

                if (!dictionary.TryGetValue("UserName", out value))
                {
                    this.logger.LogWarning("Unable to fetch UserName");
                }

                intelCloudProfile.UserName = value;
                
                // The password is copied as plain text into the entity; as with the other keys,
                // its absence is logged but its value never is.
                if (!dictionary.TryGetValue("Password", out value))
                {
                    this.logger.LogWarning("Unable to fetch Password");
                }

                intelCloudProfile.Password = value;
                
                if (!dictionary.TryGetValue("DeviceId", out value))
                {
                    this.logger.LogWarning("Unable to fetch DeviceId");
                }

                intelCloudProfile.DeviceId = value;
                
                if (!dictionary.TryGetValue("IntelCloudUrl", out value))
                {
                    this.logger.LogWarning("Unable to fetch Intel CloudService Url.");
                }
                
                intelCloudProfile.IntelCloudUrl = value;

                // The normal path returns from inside the try; the return after the catch is
                // reached only when an exception was logged, and it gives back the entity as far
                // as it was filled.
                return intelCloudProfile;
            }
            catch (Exception exception)
            {
                this.logger.LogError(exception, "Unable to fetch intel chip to cloud profile");
            }

            return intelCloudProfile;
        }
    }
}
