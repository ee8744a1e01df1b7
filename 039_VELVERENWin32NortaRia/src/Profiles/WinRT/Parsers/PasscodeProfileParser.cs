/*
 * Converts a passcode policy payload into a PasscodeProfileEntity with typed values: flags become
 * booleans, and counts and durations become integers. ParseXml and GetProfileEntityFromDictionary
 * both route to the private PasscodeProfileEntity method, with ParseXml first turning the payload
 * into a dictionary through the injected IParserHelper. Missing or malformed values are not kept
 * as null but fall back to false or 0, and any exception is logged and rethrown.
 */
namespace VELVEREN.Win32.NortaRia.Profiles.WinRT.Parsers
{
    using System;
    using Microsoft.Extensions.Logging;
    using VELVEREN.Win32.NortaRia.ProfileEntity.WinRT;
    using VELVEREN.Win32.Agent.Entity.Profiles;

    /// <summary> 
    /// Passcode profile parser.
    /// </summary> 
    public class PasscodeProfileParser : IProfileParser
    {
        private readonly IParserHelper parserHelper;

        private readonly ILogger<PasscodeProfileParser> logger;

        public PasscodeProfileParser(IParserHelper parserHelper, ILogger<PasscodeProfileParser> logger)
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
                return this.PasscodeProfileEntity(profileSettings);
            }
            catch (Exception e)
            {
                this.logger.LogError(e, "Unable to parse Passcode profile.");
                throw;
            }
        }

        public BaseProfileEntity GetProfileEntityFromDictionary(
            System.Collections.Generic.IDictionary<string, string> dictionary)
        {
            return this.PasscodeProfileEntity(dictionary);
        }

        private BaseProfileEntity PasscodeProfileEntity(
            System.Collections.Generic.IDictionary<string, string> dictionary)
        {
            try
            {
                var profile = new PasscodeProfileEntity();
                dictionary.TryGetValue("DevicePasswordComplexity", out string value);
                // Only the exact, case-sensitive string "True" gives true; "true", "1" or a
                // missing key all give false.
                profile.DevicePasswordComplexity = string.Equals(value, "True");
                dictionary.TryGetValue("PasswordHistory", out string stringValue);
                // The TryParse result is ignored because a failed parse sets intValue to 0, so a
                // missing or non-numeric entry becomes 0, e.g. "24" gives 24 and "abc" gives 0;
                // the same pattern repeats for each integer setting below.
                int.TryParse(stringValue, out var intValue);
                profile.PasswordHistory = intValue;
                dictionary.TryGetValue("MaximumPasswordAge", out stringValue);
                int.TryParse(stringValue, out intValue);
                profile.MaximumPasswordAge = intValue;

                dictionary.TryGetValue("MinimumPasswordAge", out stringValue);
                int.TryParse(stringValue, out intValue);
                profile.MinimumPasswordAge = intValue;

                dictionary.TryGetValue("MinimumPasswordLength", out stringValue);
                int.TryParse(stringValue, out intValue);
                profile.MinimumPasswordLength = intValue;

                dictionary.TryGetValue("ReversibleEncryptionForPasswordStorage", out value);
                profile.ReversibleEncryptionForPasswordStorage = string.Equals(value, "True");
                dictionary.TryGetValue("MaximumNumberOfFailedAttempts", out stringValue);
                int.TryParse(stringValue, out intValue);
                // The failed-attempts setting is stored on the nested AccountLockout object rather
                // than on the profile itself.
                profile.AccountLockout.LockoutThreshold = intValue;
                
                dictionary.TryGetValue("DeviceLockTimeout", out stringValue);
                int.TryParse(stringValue, out intValue);
                // DeviceLockTimeout goes to ScreenLockout.LockoutDuration in the same way.
                profile.ScreenLockout.LockoutDuration = intValue;
                dictionary.TryGetValue("ExpirePassword", out value);
                // ExpirePassword alone stays a raw string, null when absent.
                profile.ExpirePassword = value;

                return profile;
            }
            catch (Exception exception)
            {
                // The error is rethrown, so when reached through ParseXml it is logged here and
                // again there.
                this.logger.LogError(exception, "Unable to fetch passcode profile");
                throw;
            }
        }
    }
}
