/*
 * Turns a JSON profile description into SyncML command XML for installing or removing its
 * settings. Both public methods parse the nested profile and payloads JSON.
 * ParseJsonPayloadToSettings then splits each payload's properties into two parts: setting values
 * keyed by setting name, and per-setting metadata taken from AdditionalInfo.CSPDetails and keyed
 * by Id. Each setting becomes commands whose kind comes from its AccessType list and whose data
 * type comes from its DataFormat. Each command's CmdID is built by GetTransactionIdentifier from
 * the injected provider and the profile's command prefix. Install output is wrapped in one
 * Sequence element, while removal output is the bare concatenation of per-setting commands.
 */
using LanvaRen.UEM.SyncML.Generator.Profiles.Enum;
using LanvaRen.UEM.SyncML.Generator.Profiles.Helper;
using LanvaRen.UEM.SyncML.Generator.Profiles.Interface;
using LanvaRen.UEM.SyncML.Generator.Profiles.Model;
using LanvaRen.UEM.SyncML.Generator.Xsd;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using static LanvaRen.UEM.SyncML.Generator.Xsd.ProfileBaseCommandProcessor;
using GeneratorInterfaces = LanvaRen.UEM.SyncML.Generator.Interfaces;
using SyncMLGenerator = LanvaRen.UEM.SyncML.Generator.Implementations;

namespace LanvaRen.UEM.SyncML.Generator.Profiles.PayloadGenerators
{
    public class WindowsDduiPayloadGenerator : IPayloadGenerator, IRemovePayloadGenerator
    {
        /// <summary>
        /// Name of the array inside the AdditionalInfo JSON whose items each describe one setting,
        /// identified by their Id property.
        /// </summary>
        private const string CSP_DETAILS = "CSPDetails";
        /// <summary>
        /// A dotted SelectToken path, so it finds MappingDetails only when AdditionalInfo is a JSON
        /// object inside the payload.
        /// </summary>
        private const string ADDITIONALINFO_MAPPINGDETAILS = "AdditionalInfo.MappingDetails";
        private readonly GeneratorInterfaces.ITransactionProvider transactionProvider;

        /// <summary>
        /// When no provider is passed, a new TransactionProvider is created, so each generator
        /// instance draws its CmdIDs from one provider.
        /// </summary>
        public WindowsDduiPayloadGenerator(GeneratorInterfaces.ITransactionProvider transactionProvider = null)
        {
            this.transactionProvider = transactionProvider ?? new SyncMLGenerator.TransactionProvider();
        }

        /// <summary>
        /// Reported as true; GenerateRemovePayload reads only the profile JSON and command prefix,
        /// never deviceContext.
        /// </summary>
        public bool IsRemovePayloadCacheable => true;

        public string GenerateInstallPayload(ProfileContext profileContextData, DeviceContext deviceContext)
        {
            string finalInstallPayload = string.Empty;

            // The profile and payloads parts are each turned back into text and parsed again.
            // Because JToken.ToString gives the raw text of a string value, this accepts them
            // either as nested JSON objects or as strings that hold JSON.
            var jsonPayloads = JToken.Parse(JToken.Parse(JToken.Parse(profileContextData.ProfilePayloadSettings.DDUIPayload)["profile"].ToString())["payloads"].ToString());
            Dictionary<string, object> additionalInfoSettingValueDict = new Dictionary<string, object>();
            Dictionary<string, List<KeyValuePair<string, object>>> settingAdditionalInfoDict = new Dictionary<string, List<KeyValuePair<string, object>>>();
            Dictionary<string, object> previousVersionSettingValueDict = new Dictionary<string, object>();
            Dictionary<string, string> mappingDetailsDict = new Dictionary<string, string>();

            // Fills the dictionaries in place; afterwards setting keys already carry any
            // MappingDetails renames, and metadata is looked up under those renamed keys.
            ParseJsonPayloadToSettings(jsonPayloads, settingAdditionalInfoDict, additionalInfoSettingValueDict, mappingDetailsDict);

            finalInstallPayload = GetSyncMlFromPayloadValues(additionalInfoSettingValueDict, settingAdditionalInfoDict, previousVersionSettingValueDict, profileContextData.CommandPrefix);

            // The Sequence CmdID is requested only after every inner command has requested its
            // own.
            finalInstallPayload = string.Format("<Sequence><CmdID>{0}</CmdID>{1}</Sequence>", GetTransactionIdentifier(profileContextData.CommandPrefix), finalInstallPayload);

            return finalInstallPayload;
        }

        public string GenerateRemovePayload(ProfileContext profileContextData, DeviceContext deviceContext)
        {
            // Same parse as for install, so removal commands target the same keys and metadata the
            // install used.
            var jsonPayloads = JToken.Parse(JToken.Parse(JToken.Parse(profileContextData.ProfilePayloadSettings.DDUIPayload)["profile"].ToString())["payloads"].ToString());

            Dictionary<string, object> additionalInfoSettingValueDict = new Dictionary<string, object>();
            Dictionary<string, List<KeyValuePair<string, object>>> settingAdditionalInfoDict = new Dictionary<string, List<KeyValuePair<string, object>>>();
            Dictionary<string, string> mappingDetailsDict = new Dictionary<string, string>();

            ParseJsonPayloadToSettings(jsonPayloads, settingAdditionalInfoDict, additionalInfoSettingValueDict, mappingDetailsDict);

            // No Sequence wrapper here; the per-setting commands are simply concatenated.
            return GetSyncMlFromPayloadValues(additionalInfoSettingValueDict, settingAdditionalInfoDict, profileContextData.CommandPrefix);
        }

        private static object GetPayloadValueString(string payloadValue)
        {
            // A value with any comma becomes a string array, so "a,b" yields {"a","b"}. The caller
            // later joins it back with commas to get the original text.
            if (payloadValue.IndexOf(',') >= 0)
            {
                return payloadValue.Split(',');
            }
            else
            {
                return payloadValue;
            }
        }

        /// <summary>
        /// Merges all payloads into one flat map. A later payload's property overwrites an earlier
        /// one with the same mapped name, and AdditionalInfo is read as setting metadata rather
        /// than as a value unless isForPreviousVersions is set.
        /// </summary>
        private void ParseJsonPayloadToSettings(JToken payloadJsonArr, Dictionary<string, List<KeyValuePair<string, object>>> addtionalInfoDict, Dictionary<string, object> settingValueDict, Dictionary<string, string> mappingDetailsDict, bool isForPreviousVersions = false)
        {
            foreach (var payloadJsonObj in payloadJsonArr)
            {
                // Mappings are read before the payload's properties so renames apply within the
                // same payload; they also stay in effect for later payloads, since the dictionary
                // is shared.
                PopulateMappingDetails(payloadJsonObj, mappingDetailsDict);

                foreach (JProperty jp in payloadJsonObj.Children().OfType<JProperty>())
                {
                    string propertyName = jp.Name;

                    // These four descriptive properties are skipped regardless of case and never
                    // become settings.
                    if (!propertyName.Equals("PayloadName", StringComparison.OrdinalIgnoreCase)
                        && !propertyName.Equals("MetadataVersion", StringComparison.OrdinalIgnoreCase)
                        && !propertyName.Equals("PayloadType", StringComparison.OrdinalIgnoreCase)
                        && !propertyName.Equals("PayloadUuid", StringComparison.OrdinalIgnoreCase))
                    {
                        var payloadValue = jp.Value?.ToString();

                        // This name check is case-sensitive, unlike the ones above, so a property
                        // spelled additionalInfo would be stored as an ordinary setting.
                        if (!isForPreviousVersions
                            && propertyName == "AdditionalInfo")
                        {
                            GetAdditionalInfoSettingsValueFromPayload(payloadValue, addtionalInfoDict);
                        }
                        else
                        {
                            // A property named in MappingDetails is stored under its mapped name.
                            // For example, with MappingDetails {"Level":"./Device/X/Level"}, the
                            // property Level is stored under ./Device/X/Level.
                            if (mappingDetailsDict.Count > 0 && mappingDetailsDict.ContainsKey(propertyName))
                            {
                                propertyName = mappingDetailsDict[propertyName];
                            }

                            // Comma-containing text is stored as an array, and GetXmlForSetting
                            // joins it back before emitting.
                            settingValueDict[propertyName] = GetPayloadValueString(payloadValue);
                        }
                    }
                }
            }
        }

        private void PopulateMappingDetails(JToken payloadJsonObj, Dictionary<string, string> mappingDetailsDict)
        {
            // SelectToken returns null when a payload has no AdditionalInfo.MappingDetails, and
            // such a payload then contributes no mappings.
            foreach (JProperty jp in payloadJsonObj?.SelectToken(ADDITIONALINFO_MAPPINGDETAILS)?.OfType<JProperty>() ?? Enumerable.Empty<JProperty>())
            {
                var propertyName = jp.Name;
                // A name repeated in a later payload's MappingDetails replaces the earlier target.
                mappingDetailsDict[propertyName] = jp.Value?.ToString();
            }
        }

        /// <summary>
        /// Parses the AdditionalInfo text as JSON and, for each CSPDetails item, records every
        /// property other than Id as a name/value pair under that Id. Values are kept as text, so
        /// an AccessType array is stored as its JSON text and parsed again in
        /// GetAccessTypesForSetting.
        /// </summary>
        private void GetAdditionalInfoSettingsValueFromPayload(string additionalInfoPayloadJson, Dictionary<string, List<KeyValuePair<string, object>>> addtionalInfoDict)
        {
            var ddui = JToken.Parse(additionalInfoPayloadJson);
            // Without a CSPDetails entry nothing is recorded; settings then get no access types
            // and produce no commands.
            var cspDetails = ddui?.SelectToken(CSP_DETAILS);
            if (cspDetails != null)
            {
                foreach (var cspdetItem in cspDetails)
                {
                    var cspAdditionalinfo = new List<KeyValuePair<string, object>>();
                    string settingId = string.Empty;

                    foreach (JProperty jp in cspdetItem.Children().OfType<JProperty>())
                    {
                        string propertyName = jp.Name;
                        string value = jp.Value?.ToString();

                        // Id is matched regardless of case, and it must equal a setting's key
                        // after any MappingDetails rename for that setting to find this metadata.
                        if (propertyName.Equals("Id", StringComparison.OrdinalIgnoreCase))
                        {
                            settingId = value;
                        }
                        else
                        {
                            cspAdditionalinfo.Add(new KeyValuePair<string, object>(propertyName, value));
                        }
                    }

                    // When two items share an Id, within one payload or across payloads, only the
                    // first item's metadata is kept.
                    if (!addtionalInfoDict.ContainsKey(settingId))
                    {
                        addtionalInfoDict.Add(settingId, cspAdditionalinfo);
                    }
                }
            }
        }

        /// <summary>
        /// Builds install XML for each setting in the dictionary's enumeration order, pairing it
        /// with its CSPDetails metadata; a setting without metadata gets a null list.
        /// </summary>
        private string GetSyncMlFromPayloadValues(Dictionary<string, object> currentVersionSettingValueDict,
                                                    Dictionary<string, List<KeyValuePair<string, object>>> additionalInfoDict,
                                                    Dictionary<string, object> previousVersionSettingValueDict,
                                                    string commandPrefix)
        {
            StringBuilder result = new StringBuilder();

            if (currentVersionSettingValueDict != null && currentVersionSettingValueDict.Count > 0)
            {
                foreach (var currentSettings in currentVersionSettingValueDict)
                {
                    var settingID = currentSettings.Key;
                    object previousVersionSettingValue = null;
                    List<KeyValuePair<string, object>> settingAdditionalInfoList = null;

                    if (previousVersionSettingValueDict != null && previousVersionSettingValueDict.Count > 0)
                    {
                        previousVersionSettingValueDict.TryGetValue(settingID, out previousVersionSettingValue);
                    }

                    if (additionalInfoDict != null && additionalInfoDict.Count > 0)
                    {
                        additionalInfoDict.TryGetValue(settingID, out settingAdditionalInfoList);
                    }

                    result.Append(GetXmlForSetting(currentSettings, previousVersionSettingValue, settingAdditionalInfoList, commandPrefix));
                }
            }

            return result.ToString();
        }

        /// <summary>
        /// Removal counterpart: it does the same metadata lookup per setting but hands each setting
        /// to GetXmlToRemoveSetting.
        /// </summary>
        private string GetSyncMlFromPayloadValues(Dictionary<string, object> currentVersionSettingValueDict,
                                                      Dictionary<string, List<KeyValuePair<string, object>>> additionalInfoDict,
                                                      string commandPrefix)
        {
            StringBuilder result = new StringBuilder();

            if (currentVersionSettingValueDict != null && currentVersionSettingValueDict.Count > 0)
            {
                foreach (var currentSettings in currentVersionSettingValueDict)
                {
                    var settingID = currentSettings.Key;
                    List<KeyValuePair<string, object>> settingAdditionalInfoList = null;

                    if (additionalInfoDict != null && additionalInfoDict.Count > 0)
                    {
                        additionalInfoDict.TryGetValue(settingID, out settingAdditionalInfoList);
                    }

                    result.Append(GetXmlToRemoveSetting(currentSettings, settingAdditionalInfoList, commandPrefix));
                }
            }

            return result.ToString();
        }

        /// <summary>
        /// Chooses one command per setting from its access types. With no previous value, Replace
        /// wins over Add and Add wins over Exec, so a setting listing both Add and Replace is sent
        /// as Replace.
        /// </summary>
        private string GetXmlForSetting(KeyValuePair<string, object> currentSettings,
                                            object previousVersionSettingValue,
                                            List<KeyValuePair<string, object>> settingAdditionalInfoList,
                                            string commandPrefix)
        {
            StringBuilder result = new StringBuilder();

            ProfileCommandActionTypes[] accessTypes = GetAccessTypesForSetting(settingAdditionalInfoList);
            var metaDataType = GetFormatTypeForSetting(settingAdditionalInfoList);
            // A split value is rejoined, so "a,b" stored as {"a","b"} becomes "a,b" again.
            string value = currentSettings.Value is string[] ? string.Join(",", (string[])currentSettings.Value) : currentSettings.Value.ToString();

            if (previousVersionSettingValue != null)
            {
                if (accessTypes.Contains(ProfileCommandActionTypes.Replace))
                {
                    result.Append(ReplaceNodeSerializer(value, currentSettings.Key, metaDataType, GetTransactionIdentifier(commandPrefix), false));
                }
                else if (accessTypes.Contains(ProfileCommandActionTypes.Delete))
                {
                    result.Append(PayloadXsdHelper.DeleteNodeSerializer(currentSettings.Key, GetTransactionIdentifier(commandPrefix)));

                    object dataFormatValue = GetFormatTypeValue(value, metaDataType);

                    result.Append(AddNodeSerializer(dataFormatValue, currentSettings.Key, metaDataType, false, GetTransactionIdentifier(commandPrefix)));
                }
            }
            else
            {
                if (accessTypes.Contains(ProfileCommandActionTypes.Replace))
                {
                    // Replace sends the text value unchanged, while Add below sends it converted
                    // by GetFormatTypeValue. With DataFormat int and value "5", Replace gets "5"
                    // and Add gets the integer 5.
                    result.Append(ReplaceNodeSerializer(value, currentSettings.Key, metaDataType, GetTransactionIdentifier(commandPrefix), false));
                }
                else if (accessTypes.Contains(ProfileCommandActionTypes.Add))
                {
                    object dataFormatValue = GetFormatTypeValue(value, metaDataType);

                    result.Append(AddNodeSerializer(dataFormatValue, currentSettings.Key, metaDataType, false, GetTransactionIdentifier(commandPrefix)));
                }
                else if (accessTypes.Contains(ProfileCommandActionTypes.Exec))
                {
                    // Exec ignores the setting value and uses only the key as the LocURI target.
                    string executeCMDForSetting = "<Exec><CmdID>{0}</CmdID><Item><Target><LocURI>{1}</LocURI></Target></Item></Exec>";
                    result.Append(string.Format(executeCMDForSetting, GetTransactionIdentifier(commandPrefix), currentSettings.Key));
                }
            }

            // If none of the listed access types applies, the builder is empty and FormatPayload
            // receives an empty string.
            return FormatPayload(result.ToString());
        }

        /// <summary>
        /// Removal prefers Delete; otherwise Replace resets the node to its DefaultValue metadata,
        /// typed by DataFormat. Settings that list only Add or Exec get no removal command.
        /// </summary>
        private string GetXmlToRemoveSetting(KeyValuePair<string, object> currentSettings, List<KeyValuePair<string, object>> settingAdditionalInfoList, string commandPrefix)
        {
            StringBuilder result = new StringBuilder();

            ProfileCommandActionTypes[] accessTypes = GetAccessTypesForSetting(settingAdditionalInfoList);

            if (accessTypes.Contains(ProfileCommandActionTypes.Delete))
            {
                result.Append(PayloadXsdHelper.DeleteNodeSerializer(currentSettings.Key, GetTransactionIdentifier(commandPrefix)));
            }
            else if (accessTypes.Contains(ProfileCommandActionTypes.Replace))
            {
                var metaDataType = GetFormatTypeForSetting(settingAdditionalInfoList);
                // The default stays text, or null when absent, and is not converted by
                // GetFormatTypeValue.
                object value = GetDefaultValueForSetting(settingAdditionalInfoList);

                result.Append(ReplaceNodeSerializer(value, currentSettings.Key, metaDataType, GetTransactionIdentifier(commandPrefix), false));
            }

            return FormatPayload(result.ToString());
        }

        /// <summary>
        /// Returns the AccessType list as enum values; with no metadata the result is empty, so no
        /// command is built for that setting.
        /// </summary>
        private ProfileCommandActionTypes[] GetAccessTypesForSetting(List<KeyValuePair<string, object>> settingAdditionalInfoList)
        {
            List<ProfileCommandActionTypes> accessType = new List<ProfileCommandActionTypes>();

            if (settingAdditionalInfoList != null && settingAdditionalInfoList.Count > 0)
            {
                // A non-empty list must contain an AccessType entry, matched case-sensitively;
                // otherwise FirstOrDefault returns a pair with a null Value and ToString throws.
                var keyvaluepair = settingAdditionalInfoList.FirstOrDefault(x => x.Key == "AccessType");

                JToken allAccessTypes = JToken.Parse(keyvaluepair.Value.ToString());

                foreach (var accessType_JsonObj in allAccessTypes.Children())
                {
                    ProfileCommandActionTypes profileCommandActionType;
                    // Parsing is case-sensitive and unknown names are skipped, so
                    // ["Add","replace"] yields only Add.
                    if (System.Enum.TryParse<ProfileCommandActionTypes>(accessType_JsonObj.ToString(), false, out profileCommandActionType))
                    {
                        accessType.Add(profileCommandActionType);
                    }
                }
            }

            return accessType.ToArray();
        }

        /// <summary>
        /// Converts text to int or bool only when the format asks for it and parsing succeeds;
        /// otherwise the text is returned unchanged, so "abc" with Integer stays "abc".
        /// </summary>
        private object GetFormatTypeValue(string value, ProfileBaseCommandProcessor.MetaDataTypeEnum format)
        {
            CultureInfo cultureInfo = CultureInfo.InvariantCulture;
            int intResult;
            // NumberStyles.Integer allows surrounding whitespace and a leading sign but no
            // thousands separator, so " -12 " gives -12 while "1,000" stays text.
            if (format == ProfileBaseCommandProcessor.MetaDataTypeEnum.Integer 
                && int.TryParse(value, NumberStyles.Integer, cultureInfo, out intResult))
            {
                return intResult;
            }

            bool boolResult;
            // bool.TryParse accepts true or false in any letter case, so "True" gives true while
            // "1" stays text.
            if (format == ProfileBaseCommandProcessor.MetaDataTypeEnum.Boolean 
                && bool.TryParse(value, out boolResult))
            {
                return boolResult;
            }

            return value;
        }

        /// <summary>
        /// Maps the DataFormat text to a MetaDataTypeEnum, defaulting to String when there is no
        /// metadata.
        /// </summary>
        private ProfileBaseCommandProcessor.MetaDataTypeEnum GetFormatTypeForSetting(List<KeyValuePair<string, object>> settingAdditionalInfoList)
        {
            ProfileBaseCommandProcessor.MetaDataTypeEnum metaDataType = ProfileBaseCommandProcessor.MetaDataTypeEnum.String;

            if (settingAdditionalInfoList != null && settingAdditionalInfoList.Count > 0)
            {
                // As with AccessType, a non-empty list must contain DataFormat, or ToString throws
                // on the null Value.
                string dataFormatValue = settingAdditionalInfoList.FirstOrDefault(x => x.Key == "DataFormat").Value.ToString();

                switch (dataFormatValue.ToLower())
                {
                    case "int":
                        metaDataType = ProfileBaseCommandProcessor.MetaDataTypeEnum.Integer;
                        break;

                    case "bool":
                        metaDataType = ProfileBaseCommandProcessor.MetaDataTypeEnum.Boolean;
                        break;

                    case "chr":
                    case "null":
                        metaDataType = ProfileBaseCommandProcessor.MetaDataTypeEnum.String;
                        break;

                    // Any other name is parsed case-insensitively as an enum member; text that
                    // matches no member makes Enum.Parse throw ArgumentException.
                    default:
                        metaDataType = (ProfileBaseCommandProcessor.MetaDataTypeEnum)System.Enum.Parse(typeof(ProfileBaseCommandProcessor.MetaDataTypeEnum), dataFormatValue, true);
                        break;
                }
            }

            return metaDataType;
        }

        /// <summary>
        /// Joins the prefix and a provider identifier with a dot, so prefix "P" and identifier "7"
        /// give "P.7"; a null or empty prefix gives the identifier alone.
        /// </summary>
        private string GetTransactionIdentifier(string commandPattern)
        {
            return string.IsNullOrEmpty(commandPattern) 
                ? transactionProvider.GetTransactionIdentifier
                : $"{commandPattern}.{transactionProvider.GetTransactionIdentifier}";
        }

        /// <summary>
        /// Returns the DefaultValue metadata as text, matching the key regardless of case; the
        /// result is null when the list is empty or lacks that key.
        /// </summary>
        private object GetDefaultValueForSetting(List<KeyValuePair<string, object>> settingAdditionalInfoList)
        {
            object value = null;

            if (settingAdditionalInfoList != null && settingAdditionalInfoList.Count > 0)
            {
                value = settingAdditionalInfoList.FirstOrDefault(x => string.Equals(x.Key, "DefaultValue", StringComparison.InvariantCultureIgnoreCase)).Value?.ToString();
            }

            return value;
        }
    }
}
