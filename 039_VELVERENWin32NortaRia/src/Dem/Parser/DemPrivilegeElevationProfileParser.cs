/*
 * Turns a device-management profile into a privilege elevation profile entity. ParseXml gets
 * key/value settings from the characteristic payload through the parser helper and passes them to
 * GetProfileEntityFromDictionary. That method reads the scalar settings and then four JSON rule
 * lists. ParseJsonRules turns each inner array of a list into a policy item through GetItem, and
 * all items go into the one shared AppPolicies list. The single ElevateChildProcess flag is copied
 * onto every item. Failures are logged rather than thrown: ParseXml then yields null, and
 * dictionary mapping yields whatever was filled before the error.
 */
using VELVEREN.Win32.Agent.Entity.Profiles;
using Core.Model.Dem;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace VELVEREN.Win32.NortaRia.Dem.Parser
{
    /// <summary>
    /// Implementation of IProfileParser for DEM Privilege Elevation profiles.
    /// This class parses and validates Privilege Elevation profile data received from the device management system.
    /// </summary>
    /// <remarks>
    /// This class handles the conversion of Privilege Elevation profile data from a dictionary format into a structured
    /// DemPrivilegeElevationProfileEntity format.
    /// </remarks>
    public class DemPrivilegeElevationProfileParser : IProfileParser
    {
        private readonly IParserHelper parserHelper;
        private readonly ILogger<DemPrivilegeElevationProfileParser> logger;

        public DemPrivilegeElevationProfileParser(IParserHelper parserHelper, ILogger<DemPrivilegeElevationProfileParser> logger)
        {
            this.parserHelper = parserHelper;
            this.logger = logger;
        }

        /// <summary>
        /// Parses and validates an XML Characteristic object and returns <see cref="DemPrivilegeElevationProfileEntity"/>.
        /// </summary>
        /// <param name="characteristic">Characteristic element object represents a profile.</param>
        /// <returns>Returns the validated profile.</returns>
        public BaseProfileEntity ParseXml(Characteristic characteristic)
        {
            if (characteristic == null)
            {
                logger.LogError("ParseXml called with null characteristic.");
                return null;
            }

            try
            {
                var profileSettings = parserHelper.GetProfileSettings(characteristic.Payload);
                // A null settings dictionary gives null here, so setting ProfileId throws and the
                // catch below returns null.
                var policyProfile = (DemPrivilegeElevationProfileEntity)GetProfileEntityFromDictionary(profileSettings);
                policyProfile.ProfileId = characteristic.Uuid;
                policyProfile.AwCommandType = characteristic.Type;
                return policyProfile;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Unable to parse DEM Privilege Elevation profile. UUID: {Uuid}", characteristic.Uuid);
                return null;
            }
        }

        /// <summary>
        /// Gets the Privilege Elevation Profile object from the given Dictionary object.
        /// </summary>
        public BaseProfileEntity GetProfileEntityFromDictionary(IDictionary<string, string> dictionary)
        {
            if (dictionary == null)
            {
                logger.LogError("GetProfileEntityFromDictionary with null dictionary.");
                return null;
            }

            var profile = new DemPrivilegeElevationProfileEntity();
            // The ??= leaves the list non-null whether or not the entity constructor already
            // created one, so ParseJsonRules can add to it directly.
            profile.AppPolicies ??= new List<DemPrivilegeElevationPolicyItem>();
            try
            {
                // Matching ignores case, so "path" gives Path. A missing or unparseable value
                // leaves ProfileElevationType at its default.
                if (dictionary.TryGetValue("PrivilegeElevationType", out string type) && Enum.TryParse<DemPrivilegeElevationType>(type, true, out var peType))
                {
                    profile.ProfileElevationType = peType;
                }

                // bool.TryParse accepts only "true" or "false" in any case. A value such as "1" or
                // "yes" leaves ShowMessageToUser unchanged.
                if (dictionary.TryGetValue("ShowMessageToUser", out string showMessage) && bool.TryParse(showMessage, out bool showMsg))
                {
                    profile.ShowMessageToUser = showMsg;
                }

                if (dictionary.TryGetValue("MessageTitle", out string title))
                {
                    profile.MessageTitle = title;
                }

                if (dictionary.TryGetValue("MessageDescription", out string description))
                {
                    profile.MessageDescription = description;
                }

                // The setting is profile-wide, but it is stored per rule: each item GetItem builds
                // receives this value.
                var elevateChildProcess = false;
                if (dictionary.TryGetValue("ElevateChildProcess", out string childProcess) && bool.TryParse(childProcess, out bool cp))
                {
                    elevateChildProcess = cp;
                }

                // Rules are appended in this call order (Path, Hash, Publisher, Arguments), which
                // sets their order in AppPolicies.
                ParseJsonRules(dictionary, "PathRules", DemPrivilegeElevationType.Path, profile.AppPolicies, elevateChildProcess);
                ParseJsonRules(dictionary, "HashRules", DemPrivilegeElevationType.Hash, profile.AppPolicies, elevateChildProcess);
                ParseJsonRules(dictionary, "PublisherRules", DemPrivilegeElevationType.Publisher, profile.AppPolicies, elevateChildProcess);
                ParseJsonRules(dictionary, "ArgumentRules", DemPrivilegeElevationType.Arguments, profile.AppPolicies, elevateChildProcess);
            }
            catch (Exception ex)
            {
                // ParseJsonRules handles its own JSON errors. This catch covers the rest, and the
                // profile is still returned with the fields set before the failure.
                logger.LogError(ex, "Error mapping dictionary to DEM Privilege Elevation entity.");
            }

            return profile;
        }

        /// <summary>
        /// Reads a rule from fixed positions in its array. For Hash, ["C:\\a.exe","ab12"] gives
        /// FilePath and Sha256Hash. For Arguments, ["tool.exe","y","-x"] gives ExecutableName
        /// "tool.exe", case-sensitive arguments (the "Y" check ignores case) and Arguments "-x".
        /// Optional later slots become null or false when absent. An empty array makes rule[0]
        /// throw, and the caller's catch handles it.
        /// </summary>
        private DemPrivilegeElevationPolicyItem GetItem(DemPrivilegeElevationType type, JArray rule, bool elevateChildProcess)
        {
            var item = new DemPrivilegeElevationPolicyItem() { PEType = type, ElevateChildProcess = elevateChildProcess };
            switch (type)
            {
                case DemPrivilegeElevationType.Path:
                    {
                        item.FilePath = rule[0]?.ToString();
                        break;
                    }
                case DemPrivilegeElevationType.Publisher:
                    {
                        item.PublisherName = rule[0]?.ToString();
                        break;
                    }
                case DemPrivilegeElevationType.Hash:
                    {
                        item.FilePath = rule[0]?.ToString();
                        item.Sha256Hash = rule.Count > 1 ? rule[1]?.ToString() : null;
                        break;
                    }
                case DemPrivilegeElevationType.Arguments:
                    {
                        item.ExecutableName = rule[0]?.ToString();
                        item.ArgumentsCaseSensitive = rule.Count > 1 && string.Equals(rule[1]?.ToString(), "Y", StringComparison.OrdinalIgnoreCase);
                        item.Arguments = rule.Count > 2 ? rule[2]?.ToString() : null;
                        break;
                    }
            }
            return item;
        }

        /// <summary>
        /// A missing key, a blank value or the exact text "[]" adds nothing. Text such as "[ ]" is
        /// parsed and yields an empty array, which also adds nothing.
        /// </summary>
        private void ParseJsonRules(IDictionary<string, string> dict, string key, DemPrivilegeElevationType type, List<DemPrivilegeElevationPolicyItem> policies, bool elevateChildProcess)
        {
            if (!dict.TryGetValue(key, out string json) || string.IsNullOrWhiteSpace(json) || json == "[]")
            {
                return;
            }

            try
            {
                // A top-level value that is not an array, such as an object, is logged as a
                // warning and contributes no rules.
                if (!(JToken.Parse(json) is JArray arr))
                {
                    logger.LogWarning("Failed to parse rule JSON for key {Key}. Expected JArray.", key);
                    return;
                }

                foreach (var item in arr)
                {
                    // Elements that are not arrays themselves, for example a bare string, are
                    // skipped without logging.
                    if (item is JArray rule)
                    {
                        var policyItem = GetItem(type, rule, elevateChildProcess);
                        policies.Add(policyItem);
                    }
                }
            }
            catch (Exception ex)
            {
                // After a failure partway through, items already added for this key stay in the
                // list and the remaining ones are dropped. The raw JSON is logged with the key.
                logger.LogError(ex, "Failed to parse rule JSON for key {Key}. JSON: {Json}", key, json);
            }
        }
    }
}
