/*
 * Extracts a single PowerShell command string from a profile payload into a
 * PowershellCommandProfileEntity. ParseXml gets a settings dictionary from the injected
 * IParserHelper and logs and rethrows any failure, and GetProfileEntityFromDictionary copies the
 * PowershellCommand entry.
 */
namespace VELVEREN.Win32.NortaRia.Profiles.WinRT.Parsers
{
    using System;
    using Microsoft.Extensions.Logging;
    using VELVEREN.Win32.NortaRia.ProfileEntity.WinRT;
    using VELVEREN.Win32.Agent.Entity.Profiles;

    /// <summary> 
    /// PowershellCommand profile parser.
    /// </summary> 
    public class PowershellCommandProfileParser : IProfileParser
    {
        private readonly IParserHelper parserHelper;

        private readonly ILogger<PowershellCommandProfileParser> logger;

        public PowershellCommandProfileParser(IParserHelper parserHelper, ILogger<PowershellCommandProfileParser> logger)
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
                this.logger.LogError(e, "Unable to parse powershell command profile");
                throw;
            }
        }

        public BaseProfileEntity GetProfileEntityFromDictionary(
            System.Collections.Generic.IDictionary<string, string> dictionary)
        {
            var powershellCommand = new PowershellCommandProfileEntity();
            try
            {
                // The command text is stored exactly as received; a missing key leaves it null.
                dictionary.TryGetValue("PowershellCommand", out var value);
                powershellCommand.PowershellCommand = value;
            }
            catch (Exception exception)
            {
                // Logged but not rethrown, so a null dictionary still yields an entity with no
                // command.
                this.logger.LogError(exception, "Unable to fetch powershell command profile.");
            }

            return powershellCommand;
        }
    }
}
