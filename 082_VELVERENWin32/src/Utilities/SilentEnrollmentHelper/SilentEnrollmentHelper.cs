/*
 * Turns silent-enrollment command-line arguments into key/value pairs and stores them as agent
 * settings under a lowercased "silentenrollment." prefix; a fixed key list is used to delete them
 * later. Some values are rewritten on save: the server address becomes a full HTTPS
 * device-services URL and the security type becomes its numeric code. Every save also adds a
 * marker setting that flags the enrollment as silent. Arguments are parsed with
 * ProcessCommandLineArguments and the result is passed to SaveArgumentToDatabaseAsync.
 */
using VELVEREN.Win32.Agent.Entity.SilentEnrollment;
using Core.Business;
using Core.Model;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using EvviNo.Hub.Logging;

namespace VELVEREN.Win32.Utilities.SilentEnrollmentHelper
{
    /// <summary>
    /// Implementation of SilentEnrollmentHelper utility methods
    /// </summary>
    public class SilentEnrollmentHelper : ISilentEnrollmentHelper
    {
        private readonly IAgentSettingBusiness agentSettingBusiness;
        private readonly ILogger<SilentEnrollmentHelper> logger;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="agentSettingBusiness">DI for Agent Setting</param>
        public SilentEnrollmentHelper(IAgentSettingBusiness agentSettingBusiness) :
            this(agentSettingBusiness, Log.CreateLogger<SilentEnrollmentHelper>())
        {
        }

        /// <summary>
        /// DI constructor
        /// </summary>
        public SilentEnrollmentHelper(IAgentSettingBusiness agentSettingBusiness,
            ILogger<SilentEnrollmentHelper> logger)
        {
            this.agentSettingBusiness = agentSettingBusiness;
            this.logger = logger;
        }

        /// <summary>
        /// <see cref="ISilentEnrollmentHelper.ProcessCommandLineArguments" path="doc/member[@name='ISilentEnrollmentHelper.ProcessCommandLineArguments']/summary/*"/>
        /// </summary>
        /// <param name="commandLineArgument">array of arguments</param>
        /// <returns>List of key value pair</returns>
        public List<KeyValuePair<string, string>> ProcessCommandLineArguments(string[] commandLineArgument)
        {
            var result = new List<KeyValuePair<string, string>>();

            foreach (string arg in commandLineArgument)
            {
                // Splits only on the first '=', so "password=a=b" gives key "password" and value
                // "a=b", and an argument without '=' gets an empty value. The value is trimmed but
                // the key is not, and a null array or null element throws.
                var splitted = arg.Split(new[] { '=' }, 2);
                result.Add(new KeyValuePair<string, string>(splitted[0], splitted.Length > 1 ? splitted[1].Trim() : string.Empty));
            }
            return result;
        }

        /// <summary>
        /// <see cref="ISilentEnrollmentHelper.SaveArgumentToDatabaseAsync" path="doc/member[@name='ISilentEnrollmentHelper.SaveArgumentToDatabaseAsync']/summary/*"/>
        /// </summary>
        /// <param name="arguments">List of key value pair</param>
        /// <returns>Task</returns>
        public async Task SaveArgumentToDatabaseAsync(List<KeyValuePair<string, string>> arguments)
        {
            var agentSettingList = new List<AgentSettingModel>();

            foreach (KeyValuePair<string, string> args in arguments)
            {
                // Pairs with a blank key are dropped entirely and not stored.
                if (!string.IsNullOrWhiteSpace(args.Key))
                {
                    string value;
                    // Matching ignores case because the key is lowercased, so "Server" and
                    // "SERVER" both take the URL branch.
                    switch (args.Key.ToLowerInvariant())
                    {
                        case "server":
                            value = GetCompleteDsUrl(args.Value);
                            break;

                        case "securitytype":
                            // Parsing ignores case, and when it fails the out value is the enum's
                            // default. Whenever the result is Select, the stored code is "2"
                            // instead of Select's own number.
                            Enum.TryParse(args.Value, true, out SecurityType securityType);
                            value = securityType != SecurityType.Select ? ((int)securityType).ToString() : 2.ToString();
                            break;

                        case "deviceownershiptype":
                            logger.LogDebug("Passed DeviceOwnershipType param :{arg}", string.IsNullOrWhiteSpace(args.Value) ? "empty" : args.Value);
                            // Only this key turns a null value into an empty string; other keys
                            // keep the value they came with.
                            value = args.Value ?? string.Empty;
                            break;

                        default:
                            value = args.Value;
                            break;
                    }

                    // The stored key is always lowercase, which matches the keys
                    // GetSilentEnrollmentSettingKeys lists for deletion.
                    agentSettingList.Add(new AgentSettingModel() { Key = "silentenrollment." + args.Key.ToLowerInvariant(), Value = value });
                }
            }

            // Added on every call, so even an empty argument list saves this one setting with the
            // value "true".
            agentSettingList.Add(new AgentSettingModel() { Key = "silentenrollment." + "issilentenrollment", Value = bool.TrueString.ToLowerInvariant() });

            // All settings are saved together in a single call after the loop.
            await agentSettingBusiness.SaveAgentSettingAsync(agentSettingList);
        }

        /// <summary>
        /// <see cref="ISilentEnrollmentHelper.GetCompleteDsUrl" path="doc/member[@name='ISilentEnrollmentHelper.GetCompleteDsUrl']/summary/*"/>
        /// </summary>
        /// <param name="absoluteDsUrl">Relative ds url</param>
        /// <returns>Complete ds url</returns>
        public string GetCompleteDsUrl(string absoluteDsUrl)
        {
            string completeUrl = absoluteDsUrl;
            if (!absoluteDsUrl.StartsWith("https://"))
                completeUrl = "https://" + completeUrl;
            if (!absoluteDsUrl.EndsWith("/DeviceServices"))
                completeUrl += "/DeviceServices";
            return completeUrl;
        }

        /// <summary>
        /// <see cref="ISilentEnrollmentHelper.DeleteSilentEnrollmentSettingsAsync" path="doc/member[@name='ISilentEnrollmentHelper.DeleteSilentEnrollmentSettingsAsync']/summary/*"/>
        /// </summary>
        /// <returns>Task</returns>
        public async Task<bool> DeleteSilentEnrollmentSettingsAsync()
        {
            var keyList = GetSilentEnrollmentSettingKeys();
            return await agentSettingBusiness.DeleteAgentSettingsAsync(keyList);
        }

        /// <summary>
        /// <see cref="ISilentEnrollmentHelper.GetSilentEnrollmentSettingKeys" path="doc/member[@name='ISilentEnrollmentHelper.GetSilentEnrollmentSettingKeys']/summary/*"/>
        /// </summary>
        /// <returns>List of Keys</returns>
        public List<string> GetSilentEnrollmentSettingKeys()
        {
            // Fixed list of argument keys that a save may have written. The "issilentenrollment"
            // marker added by SaveArgumentToDatabaseAsync is not in it, and keys stored for other
            // argument names are not in it either.
            var keyList = new List<string>();
            keyList.Add("silentenrollment." + "enroll");
            keyList.Add("silentenrollment." + "image");
            keyList.Add("silentenrollment." + "server");
            keyList.Add("silentenrollment." + "lgname");
            keyList.Add("silentenrollment." + "username");
            keyList.Add("silentenrollment." + "password");
            keyList.Add("silentenrollment." + "stageusername");
            keyList.Add("silentenrollment." + "securitytype");
            keyList.Add("silentenrollment." + "stageemailusername");
            keyList.Add("silentenrollment." + "stagepassword");
            keyList.Add("silentenrollment." + "stageemail");
            keyList.Add("silentenrollment." + "deviceownershiptype");

            return keyList;
        }
    }
}
