using VELVEREN.Win32.Agent.Entity.Profiles;
using VELVEREN.Win32.BaselineGPO.AdmxProfile;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using EvviNo.Hub.Win32Agent.Common.Util;

namespace VELVEREN.Win32.NortaRia.Profiles.WinRT.Parsers
{
    /// <summary>
    /// Admx profile parser
    /// </summary>
    public class AdmxProfileParser : IProfileParser
    {
        /// <summary>
        /// Xml node name InstallSettings of Admx profile
        /// </summary>
        private const string InstallSettings = "InstallSettings";

        /// <summary>
        /// Xml node name RemoveSettings of Admx profile
        /// </summary>
        private const string RemoveSettings = "RemoveSettings";

        /// <summary>
        /// Provides logger for the class.
        /// </summary>
        private readonly ILogger<AdmxProfileParser> logger;
        private readonly IParserHelper parserHelper;

        /// <summary>  
        ///  Initializes a new instance of <see cref="AdmxProfileParser"/> class <AdmxProfileParser>.  
        /// </summary> 
        public AdmxProfileParser(ILogger<AdmxProfileParser> logger, IParserHelper parserHelper)
        {
            Enforce.NotNull(logger, nameof(logger));
            Enforce.NotNull(parserHelper, nameof(parserHelper));

            this.logger = logger;
            this.parserHelper = parserHelper;
        }

        /// <summary>
        /// Parse Admx profile
        /// </summary>
        /// <param name="characteristic">Characteristic Admx profile</param>
        /// <returns>Admx profile entity</returns>
        public BaseProfileEntity ParseXml(Characteristic characteristic)
        {
            try
            {
                IDictionary<string, string> admxProfilePayloadDictionary = this.parserHelper.GetProfileSettings(characteristic.Payload);
                return GetProfileEntityFromDictionary(admxProfilePayloadDictionary);
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Failed to parse ADMX profile.");
                throw;
            }
        }

        /// <summary>
        /// Parse Admx profile xml and populate into profile entity model from dictionary.
        /// </summary>
        /// <param name="dictionary">It contains properties of profiles as Key value pairs.</param>
        /// <returns>Admx profile entity</returns>
        public BaseProfileEntity GetProfileEntityFromDictionary(IDictionary<string, string> dictionary)
        {
            var admxProfileEntity = new AdmxProfileEntity();
            if (dictionary != null)
            {
                if (dictionary.TryGetValue(InstallSettings, out var installSettingsValue))
                {
                    admxProfileEntity.InstallSettings = installSettingsValue;
                }
                else
                {
                    logger.LogWarning("Failed to fetch ADMX InstallSettings.");
                }

                if (dictionary.TryGetValue(RemoveSettings, out var removeSettingsValue))
                {
                    admxProfileEntity.RemoveSettings = removeSettingsValue;
                }
                else
                {
                    logger.LogWarning("Failed to fetch ADMX RemoveSettings.");
                }
            }

            return admxProfileEntity;
        }
    }
}
