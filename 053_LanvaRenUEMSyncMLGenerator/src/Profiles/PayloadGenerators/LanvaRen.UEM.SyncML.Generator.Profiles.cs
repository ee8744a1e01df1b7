namespace LanvaRen.UEM.SyncML.Generator.Profiles.PayloadGenerators
{
    using LanvaRen.UEM.SyncML.Generator.Implementations;
    using LanvaRen.UEM.SyncML.Generator.Interfaces;
    using LanvaRen.UEM.SyncML.Generator.Profiles.Enum;
    using LanvaRen.UEM.SyncML.Generator.Profiles.Interface;
    using IPayloadGenerator = LanvaRen.UEM.SyncML.Generator.Profiles.Interface.IPayloadGenerator;
    using LanvaRen.UEM.SyncML.Generator.Profiles.Model;
    using LanvaRen.UEM.SyncML.Generator.Profiles.Model.PayloadModel;
    using LanvaRen.UEM.SyncML.Generator.Xsd;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Text.Encodings.Web;
    using System.Xml;
    using System.Xml.Linq;

    /// <summary>
    /// Contains Apply by function that constructs Windows Personalization SyncML for the configured PayLoad
    /// </summary>
    public class PersonalizationPayloadGenerator : IPayloadGenerator, IRemovePayloadGenerator
    {
        private const string PersonalizationPayloadType = "com.lanvaren.winrt.personalization";
        private const string StartLocUri = "./Device/Vendor/MSFT/Policy/Config/Start/";
        private const string PersonalizationLocUri = "./Vendor/MSFT/Personalization/";

        private readonly ITransactionProvider transactionProvider;
        private Dictionary<string, string> previousVersionSettings;
        private string commandPattern = string.Empty;
        /// <summary>
        /// Indentation and line breaks are removed so the embedded XML fits on a single line within
        /// the Data element.
        /// </summary>
        private static readonly XmlWriterSettings LinearizeXmlSettings = new XmlWriterSettings()
        {
            Indent = false,
            NewLineOnAttributes = false,
            OmitXmlDeclaration = true,
            NewLineChars = string.Empty,
            NewLineHandling = NewLineHandling.Replace
        };

        /// <summary>
        /// Initializes a new instance of the <see cref="PersonalizationPayloadGenerator" /> class.
        /// </summary>
        /// <param name="transactionProvider">This will be used to generate unique transaction ids.</param>
        public PersonalizationPayloadGenerator(ITransactionProvider transactionProvider = null)
        {
            this.transactionProvider = transactionProvider ?? new TransactionProvider();
        }

        /// <summary>
        /// Gets the a value indicating whether removal payload should be Cached.
        /// </summary>
        public bool IsRemovePayloadCacheable
        {
            get { return true; }
        }

        /// <summary>
        /// This method formats the Personalization settings to SyncMl replace pattern.
        /// </summary>
        /// <param name="profileContextData">This provides configured payload settings for Device</param>
        /// <param name="deviceContext">Context for the device.</param>
        /// <returns>
        /// Returns other configured setting in SyncML tag to replace the nodes on the Device.
        /// </returns>
        public string GenerateInstallPayload(ProfileContext profileContextData, DeviceContext deviceContext)
        {
            commandPattern = profileContextData.CommandPrefix;
            StringBuilder replaceCommands = new StringBuilder();

            // Every Personalization payload entry is processed. Entries without a "PayloadType"
            // key make the indexer throw KeyNotFoundException.
            List<Dictionary<string, string>> results = profileContextData.ProfilePayloadSettings.ProfilePayload.Where(x => x["PayloadType"] == PersonalizationPayloadType).ToList();

            // Only the first previous Personalization entry is used as the baseline. When there is
            // none, an empty dictionary is used, so no "previously installed" deletes are
            // produced.
            previousVersionSettings = profileContextData.PreviousVersionSettings?.ProfilePayload
                                   .FirstOrDefault(x => x["PayloadType"] == PersonalizationPayloadType) ?? new Dictionary<string, string>();

            foreach (var result in results)
            {
                this.BuildSyncMl(result, deviceContext, replaceCommands, profileContextData);
            }

            return ProfileBaseCommandProcessor.FormatPayload(replaceCommands.ToString());
        }

        /// <summary>
        /// This function generates the remove pattern for the Personalization payload.
        /// </summary>
        /// <param name="profileContextData">This provides configured payload settings for Device</param>
        /// <param name="deviceContext">Context for the device.</param>
        /// <returns>SyncML profile that has command to remove the value from the node of the device.</returns>
        public string GenerateRemovePayload(ProfileContext profileContextData, DeviceContext deviceContext)
        {
            commandPattern = profileContextData.CommandPrefix;
            StringBuilder atomicCommands = new StringBuilder();

            // Unlike install, only the first matching entry is removed, and First throws
            // InvalidOperationException when there is none.
            var results = profileContextData.ProfilePayloadSettings.ProfilePayload.First(x => x["PayloadType"] == PersonalizationPayloadType);

            foreach (var result in results)
            {
                // Blank values are skipped, so a key with no value never produces a Delete.
                if (!string.IsNullOrWhiteSpace(result.Value))
                {
                    var keyName = result.Key;
                    var settingValue = result.Value;
                    switch (result.Key)
                    {
                        case "StartLayout":
                            // Every Delete here is guarded by IsSettingValueConfigured, so a node
                            // is removed only when its current value parses and differs from the
                            // not-configured constant.
                            this.AppendRemoveSetting(() => true, settingValue, (int)PersonalizationConstant.DefaultWhenSettingIsNotConfigured, keyName, atomicCommands);
                            break;
                        case "DesktopImageUrl":
                        case "LockScreenImageUrl":
                            if (deviceContext.ModelFamily >= ModelFamily.RS4 && this.IsSettingValueConfigured(settingValue, (int)PersonalizationConstant.DefaultWhenSettingIsNotConfigured))
                            {
                                atomicCommands.Append(string.Format("<Delete><CmdID>{0}</CmdID><Item><Target><LocURI>./Vendor/MSFT/Personalization/{1}</LocURI></Target></Item></Delete>", this.GetTransactionIdentifier(), keyName));
                            }

                            break;
                        case "DisableShowAppList":
                        // These three produce no Delete of their own: DisableShowAppList and
                        // RemoveAllAppsButton only feed the HideAppList node, which is removed
                        // through the HideAppList case.
                        case "HidePeopleBar":
                        case "RemoveAllAppsButton":
                            break;
                        case "HideAppList":
                            this.AppendRemoveSetting(() => deviceContext.ModelFamily >= ModelFamily.RS5, settingValue, (int)PersonalizationConstant.DefaultWhenSettingIsNotConfigured, keyName, atomicCommands);
                            break;
                        case "DisableContextMenus":
                            this.AppendRemoveSetting(() => deviceContext.ModelFamily >= ModelFamily.RS6, settingValue, (int)DisableContextMenus.NotConfigured, keyName, atomicCommands);
                            break;
                        case "ImportEdgeAssets":
                            this.AppendRemoveSetting(() => deviceContext.ModelFamily >= ModelFamily.RS4, settingValue, (int)PersonalizationConstant.DefaultWhenSettingIsNotConfigured, keyName, atomicCommands);
                            break;
                        case "ForceStartSize":
                            this.AppendRemoveSetting(() => true, settingValue, (int)PersonalizationConstant.DefaultWhenSettingIsNotConfigured, keyName, atomicCommands);
                            break;
                        default:
                            this.AppendRemoveSetting(() => deviceContext.ModelFamily >= ModelFamily.RS4, settingValue, (int)DefaultValueToCompareWithConfiguredValue.DefaultValue, keyName, atomicCommands);
                            break;
                    }
                }
            }

            // All Deletes are wrapped in one Atomic so they succeed or fail together. The Atomic
            // takes its own command id, drawn after the inner ones.
            return ProfileBaseCommandProcessor.FormatPayload($"<Atomic><CmdID>{this.GetTransactionIdentifier()}</CmdID>{atomicCommands?.ToString()}</Atomic>");
        }

        private bool IsSettingValueConfigured(string settingValue, int expectedValue)
        {
            // A non-integer value counts as not configured, so nothing is removed for it.
            return int.TryParse(settingValue, out int val) ? val != expectedValue : false;
        }

        private void AppendRemoveSetting(Func<bool> predicate, string settingValue, int expectedValue, string key, StringBuilder payloadXml)
        {
            if (predicate() && this.IsSettingValueConfigured(settingValue, expectedValue))
            {
                payloadXml.Append(string.Format("<Delete><CmdID>{0}</CmdID><Item><Target><LocURI>./Device/Vendor/MSFT/Policy/Config/Start/{1}</LocURI></Target></Item></Delete>", this.GetTransactionIdentifier(), key));
            }
        }

        /// <summary>
        /// This function generates the Replace SyncML depending on the settings.
        /// </summary>
        /// <param name="payload">value obtain from the profilepayload json.</param>
        /// <param name="deviceContext">Device model.</param>
        /// <param name="replaceCommands">Replace command payload.</param>
        /// <param name="profileContext">Profile Context.</param>
        private void BuildSyncMl(Dictionary<string, string> payload, DeviceContext deviceContext, StringBuilder replaceCommands, ProfileContext profileContext)
        {
            bool appListHasValue = false, deleteAppList = false, disableShowAppListEnabled = false, removeAllAppsButtonEnabled = false;
            foreach (var setting in payload)
            {
                switch (setting.Key)
                {
                    case "LockScreenImageUrl":
                    case "DesktopImageUrl":
                        // The transaction id is drawn before the predicate runs, so unsupported
                        // devices still consume an id.
                        this.AddSyncMlForBlobUrlSetting(() => deviceContext.ModelFamily >= ModelFamily.RS4, replaceCommands, setting, this.GetTransactionIdentifier(), profileContext.BlobData);
                        break;
                    case "HideAppList":
                        {
                            this.SetValuesForHideAppList(deviceContext.ModelFamily, setting.Key, setting.Value, out appListHasValue, out deleteAppList);
                            break;
                        }

                    case "NoPinningToTaskbar":
                        this.AddSyncMlForNoPinningToTaskbar(replaceCommands, setting, this.GetTransactionIdentifier());
                        break;
                    case "DisableShowAppList":
                        // Before RS5 the flag stays false and the setting is ignored.
                        if (deviceContext.ModelFamily < ModelFamily.RS5)
                        {
                            break;
                        }

                        // A value that fails bool.TryParse leaves the flag false. On devices
                        // before RS5 the flag stays false, so it never affects the app list value.
                        bool.TryParse(setting.Value, out disableShowAppListEnabled);
                        break;
                    case "RemoveAllAppsButton":
                        if (deviceContext.ModelFamily < ModelFamily.RS5)
                        {
                            break;
                        }

                        bool.TryParse(setting.Value, out removeAllAppsButtonEnabled);
                        break;
                    case "DisableContextMenus":
                        this.AddSyncMlForSetting(() => deviceContext.ModelFamily >= ModelFamily.RS6, replaceCommands, setting, this.GetTransactionIdentifier());
                        break;
                    case "ImportEdgeAssets":
                        this.AddSyncMlForBlobStreamSetting(() => deviceContext.ModelFamily >= ModelFamily.RS4, replaceCommands, setting, this.GetTransactionIdentifier(), profileContext.BlobData);
                        break;
                    case "ForceStartSize":
                        this.AddSyncMlForForceStartSize(replaceCommands, setting, this.GetTransactionIdentifier());
                        break;
                    case "StartLayout":
                        this.AddSyncMlForBlobStreamSetting(() => true, replaceCommands, setting, this.GetTransactionIdentifier(), profileContext.BlobData);
                        break;
                    case "HidePeopleBar":
                    // PayloadType is metadata, not a device node, and HidePeopleBar is never sent.
                    case "PayloadType":
                        break;
                    default:
                        // Unlisted keys are treated as integer Start policies that need RS4 or
                        // later.
                        this.AddSyncMlForSetting(() => deviceContext.ModelFamily >= ModelFamily.RS4, replaceCommands, setting, this.GetTransactionIdentifier());
                        break;
                }
            }

            // This runs once, after every key has been seen, because HideAppList,
            // DisableShowAppList and RemoveAllAppsButton together decide one HideAppList node.
            // Evaluating it inside the loop would depend on the order of the dictionary keys. When
            // appListHasValue is set, the value sent comes from the two boolean flags, not from
            // the HideAppList value itself.
            this.AddSyncMlForAppList(replaceCommands, this.GetTransactionIdentifier(), this.GetAppListValue(removeAllAppsButtonEnabled, disableShowAppListEnabled).ToString(), appListHasValue, deleteAppList);
        }

        /// <summary>
        /// This function checks if HideAppList configured for RS5 and above or if it was installed for pre RS5 and above
        /// This will be used to send replace pattern of HideAppList node or to delete the node for that profile.
        /// Also a check to prioritize the corresponding values if all the three setting(DisableShowAppList, HideAppList and RemoveAllAppsButton) are configured.
        /// </summary>
        /// <param name="modelFamily">The Model Family.</param>
        /// <param name="key">HideAppList setting key node.</param>
        /// <param name="value">HideAppList setting key's value obtained from payload.</param>
        /// <param name="appListHasValue">If true, we have a value to be replaced/added for appList.</param>
        /// <param name="deleteAppList">If false and appListHasValue is false as well, then we should delete the appList if it was ever installed.</param>
        private void SetValuesForHideAppList(ModelFamily modelFamily, string key, string value, out bool appListHasValue, out bool deleteAppList)
        {
            appListHasValue = false;
            deleteAppList = false;
            // Before RS5 both flags stay false, so HideAppList is neither replaced nor deleted.
            if (modelFamily >= ModelFamily.RS5)
            {
                if (int.TryParse(value, out int valueToCompare) && valueToCompare == (int)HideAppList.Enabled)
                {
                    appListHasValue = true;
                }
                else if (valueToCompare != (int)HideAppList.Enabled && this.TryGetValueOfPreviouslyInstalledSetting(key, out int previousInstalledValue))
                {
                    if (previousInstalledValue != (int)HideAppList.NotConfigured)
                    {
                        deleteAppList = true;
                    }
                }
            }
        }

        /// <summary>
        /// This function appends the Replace SyncML depending on the setting and its proper predicate satisfaction given by the caller.
        /// </summary>
        /// <param name="predicate">Predicate function to check if the setting is supported for given model family..</param>
        /// <param name="replaceCommands">Replace command payload.</param>
        /// <param name="setting">The setting in key-value pair form.</param>
        /// <param name="transactionId">Transaction Id for the request.</param>
        private void AddSyncMlForSetting(Func<bool> predicate, StringBuilder replaceCommands, KeyValuePair<string, string> setting, string transactionId)
        {
            if (predicate())
            {
                // A configured non-default integer is replaced. Otherwise, a Delete is sent only
                // when the previous install held a non-default value, which undoes an earlier
                // setting without touching nodes that were never set.
                if (int.TryParse(setting.Value, out int valueToCompare) && valueToCompare != (int)DefaultValueToCompareWithConfiguredValue.DefaultValue)
                {
                    replaceCommands.Append(ProfileBaseCommandProcessor.ReplaceNodeSerializer(valueToCompare, StartLocUri + setting.Key, ProfileBaseCommandProcessor.MetaDataTypeEnum.Integer, transactionId));
                }
                else if (this.TryGetValueOfPreviouslyInstalledSetting(setting.Key, out int previousInstalledValue) && previousInstalledValue != (int)DefaultValueToCompareWithConfiguredValue.DefaultValue)
                {
                    replaceCommands.Append(string.Format("<Delete><CmdID>{0}</CmdID><Item><Target><LocURI>./Device/Vendor/MSFT/Policy/Config/Start/{1}</LocURI></Target></Item></Delete>", transactionId, setting.Key));
                }
            }
        }

        /// <summary>
        /// ForceStartSize settings needs to be proper while generating replace/delete profile.
        /// </summary>
        /// <param name="replaceCommands">Replace command payload.</param>
        /// <param name="setting">The setting in key-value pair form.</param>
        /// <param name="transactionId">Transaction Id for the request.</param>
        private void AddSyncMlForForceStartSize(StringBuilder replaceCommands, KeyValuePair<string, string> setting, string transactionId)
        {
            // Same pattern as AddSyncMlForSetting, but compared against the not-configured
            // constant instead of DefaultValue.
            if (int.TryParse(setting.Value, out int valueToCompare) && valueToCompare != (int)PersonalizationConstant.DefaultWhenSettingIsNotConfigured)
            {
                replaceCommands.Append(ProfileBaseCommandProcessor.ReplaceNodeSerializer(valueToCompare, StartLocUri + setting.Key, ProfileBaseCommandProcessor.MetaDataTypeEnum.Integer, transactionId));
            }
            else if (this.TryGetValueOfPreviouslyInstalledSetting(setting.Key, out int previousInstalledValue) && previousInstalledValue != (int)PersonalizationConstant.DefaultWhenSettingIsNotConfigured)
            {
                replaceCommands.Append(string.Format("<Delete><CmdID>{0}</CmdID><Item><Target><LocURI>./Device/Vendor/MSFT/Policy/Config/Start/{1}</LocURI></Target></Item></Delete>", transactionId, setting.Key));
            }
        }

        /// <summary>
        /// NoPinningToTaskbar settings configuration operates inversely. Hence this function delete or replace accordingly.
        /// </summary>
        /// <param name="replaceCommands">Replace command payload.</param>
        /// <param name="setting">The setting in key - value pair form.</param>
        /// <param name="transactionId">Transaction Id for the request.</param>
        private void AddSyncMlForNoPinningToTaskbar(StringBuilder replaceCommands, KeyValuePair<string, string> setting, string transactionId)
        {
            if (int.TryParse(setting.Value, out int valueToCompare) && valueToCompare != (int)DefaultValueToCompareWithConfiguredValue.DefaultValue)
            {
                // The configured value is inverted before it is sent, so 0 goes out as 1 and any
                // non-zero value goes out as 0. The default value itself is never inverted,
                // because it never reaches this branch.
                valueToCompare = valueToCompare == 0 ? 1 : 0;
                replaceCommands.Append(ProfileBaseCommandProcessor.ReplaceNodeSerializer(valueToCompare, StartLocUri + setting.Key, ProfileBaseCommandProcessor.MetaDataTypeEnum.Integer, transactionId));
            }
            else if (this.TryGetValueOfPreviouslyInstalledSetting(setting.Key, out int previousInstalledValue) && previousInstalledValue != (int)DefaultValueToCompareWithConfiguredValue.DefaultValue)
            {
                replaceCommands.Append(string.Format("<Delete><CmdID>{0}</CmdID><Item><Target><LocURI>./Device/Vendor/MSFT/Policy/Config/Start/{1}</LocURI></Target></Item></Delete>", transactionId, setting.Key));
            }
        }

        /// <summary>
        /// This function adds the AppList setting to SyncML or deletes it, depending on arguments.
        /// </summary>
        /// <param name="replaceCommands">Replace command payload.</param>
        /// <param name="transactionId">Transaction Id for the request.</param>
        /// <param name="settingValue">Value of the AppList setting.</param>
        /// <param name="appListHasValue">Will identify whether we need to add or delete the AppList setting.</param>
        /// <param name="deleteAppList">Delete appList setting.</param>
        private void AddSyncMlForAppList(StringBuilder replaceCommands, string transactionId, string settingValue, bool appListHasValue, bool deleteAppList)
        {
            if (appListHasValue)
            {
                replaceCommands.Append(ProfileBaseCommandProcessor.ReplaceNodeSerializer(settingValue, StartLocUri + "HideAppList", ProfileBaseCommandProcessor.MetaDataTypeEnum.Integer, transactionId));
            }
            else if (deleteAppList)
            {
                replaceCommands.Append(string.Format("<Delete><CmdID>{0}</CmdID><Item><Target><LocURI>./Device/Vendor/MSFT/Policy/Config/Start/{1}</LocURI></Target></Item></Delete>", transactionId, "HideAppList"));
            }
        }

        /// <summary>
        /// This function constructs the SyncMl payload with Blob Image URL data for supported model family and model version.
        /// </summary>
        /// <param name="predicate">Predicate function to check if the setting is supported for given model family.</param>
        /// <param name="replaceCommands">Replace command payload.</param>
        /// <param name="setting">The setting in key - value pair form.</param>
        /// <param name="transactionId">Transaction Id for the request.</param>
        /// <param name="blobData">A container object for storing ResourceId with its type info.</param>
        private void AddSyncMlForBlobUrlSetting(Func<bool> predicate, StringBuilder replaceCommands, KeyValuePair<string, string> setting, string transactionId, List<BlobData> blobData)
        {
            if (predicate())
            {
                if (this.TryGettingBlobIdFromPayload(setting.Value, out int resourceBlobId) && resourceBlobId != (int)PersonalizationConstant.BlobIdNotConfigured)
                {
                    replaceCommands.Append(ProfileBaseCommandProcessor.ReplaceNodeSerializer(this.GetImageUrl(blobData, setting.Value), PersonalizationLocUri + setting.Key, ProfileBaseCommandProcessor.MetaDataTypeEnum.String, transactionId));
                }
                else if (resourceBlobId == (int)PersonalizationConstant.BlobIdNotConfigured && this.TryGetValueOfPreviouslyInstalledSetting(setting.Key, out int previousInstalledValue) && previousInstalledValue != (int)PersonalizationConstant.BlobIdNotConfigured)
                {
                    replaceCommands.Append(string.Format("<Delete><CmdID>{0}</CmdID><Item><Target><LocURI>./Vendor/MSFT/Personalization/{1}</LocURI></Target></Item></Delete>", transactionId, setting.Key));
                }
            }
        }

        /// <summary>
        /// This function constructs the SyncMl payload with Blob data for supported model family and model version.
        /// </summary>
        /// <param name="predicate">Predicate function to check if the setting is supported for given model family.</param>
        /// <param name="replaceCommands">Replace command payload.</param>
        /// <param name="setting">The setting in key - value pair form.</param>
        /// <param name="transactionId">Transaction Id for the request.</param>
        /// <param name="blobData">A container object for storing ResourceId with its type info.</param>
        private void AddSyncMlForBlobStreamSetting(Func<bool> predicate, StringBuilder replaceCommands, KeyValuePair<string, string> setting, string transactionId, List<BlobData> blobData)
        {
            if (predicate())
            {
                if (this.TryGettingBlobIdFromPayload(setting.Value, out int resourceBlobId) && resourceBlobId != (int)PersonalizationConstant.BlobIdNotConfigured)
                {
                    // StartLayout and ImportEdgeAssets carry the XML file inline as chr/text-plain
                    // data under the Start policy node. Image URLs, by contrast, go to the
                    // Personalization node.
                    replaceCommands.Append(string.Format("<Replace><CmdID>{0}</CmdID><Item><Target><LocURI>./Device/Vendor/MSFT/Policy/Config/Start/{1}</LocURI></Target><Meta><Format xmlns=\"syncml:metinf\">chr</Format><Type>text/plain</Type></Meta><Data>{2}</Data></Item></Replace>", transactionId, setting.Key, this.GetXmlFileInTextFormat(blobData, setting.Value)));
                }
                else if (resourceBlobId == (int)PersonalizationConstant.BlobIdNotConfigured && this.TryGetValueOfPreviouslyInstalledSetting(setting.Key, out int previousInstalledValue) && previousInstalledValue != (int)PersonalizationConstant.BlobIdNotConfigured)
                {
                    replaceCommands.Append(string.Format("<Delete><CmdID>{0}</CmdID><Item><Target><LocURI>./Device/Vendor/MSFT/Policy/Config/Start/{1}</LocURI></Target></Item></Delete>", transactionId, setting.Key));
                }
            }
        }

        /// <summary>
        /// This function returns the default AppList value when no app list related settings are configured.
        /// </summary>
        /// <param name="removeAllAppsButtonEnabled">A flag to check if the corresponding setting is enabled or not.</param>
        /// <param name="disableShowAppListEnabled">A flag to check if the corresponding setting is enabled or not.</param>
        /// <returns>The updated value of AppList based on the conditions for appList setting.</returns>
        private int GetAppListValue(bool removeAllAppsButtonEnabled, bool disableShowAppListEnabled)
        {
            int appListValue = (int)AppList.NotConfigured;
            // RemoveAllAppsButton takes priority over DisableShowAppList when both are enabled.
            // When neither is enabled, NotConfigured is returned and is still what gets sent if
            // HideAppList was Enabled.
            if (removeAllAppsButtonEnabled)
            {
                appListValue = (int)AppList.RemoveAllAppsButtonEnabled;
            }
            else if (disableShowAppListEnabled)
            {
                appListValue = (int)AppList.AppListDisabled;
            }

            return appListValue;
        }

        /// <summary>
        /// This function obtains the blob id from the payload and its parable.
        /// </summary>
        /// <param name="settingValue">Blob Id for the setting that was used while uploading the XML file.</param>
        /// <param name="resourceBlobId">out param which is id of the resource blob related to the corresponding setting.</param>
        /// <returns>True or false based on whether we were able to parse the blobId.</returns>
        /// <exception cref="System.FormatException"> Exception is thrown when the value cannot be parsed to a integer.</exception>
        private bool TryGettingBlobIdFromPayload(string settingValue, out int resourceBlobId)
        {
            // "0" is matched before parsing so the not-configured id is recognised without the
            // integer path. Any other non-integer value throws instead of returning false, which
            // means callers only ever see a true result.
            if (settingValue.Equals("0"))
            {
                resourceBlobId = 0;
                return true;
            }

            if (!Int32.TryParse(settingValue, out resourceBlobId))
            {
                throw new FormatException("resourceBlobId is not a valid integer");
            }

            return true;
        }

        /// <summary>
        /// This function obtains the ImageURL value from the list.
        /// </summary>
        /// <param name="blobData">A container object for storing ResourceId with its type info.</param>
        /// <param name="settingValue">Blob value for the setting that was used while uploading the image.</param>
        /// <returns>Image URL is returned.</returns>
        /// <exception cref="System.FormatException"> Exception is thrown when the value cannot be parsed to a integer.</exception>
        private string GetImageUrl(List<BlobData> blobData, string settingValue)
        {
            if (!int.TryParse(settingValue, out int blobId))
            {
                throw new FormatException("settingValue is not a valid integer");
            }

            // Returns null when no blob has the id, and the Replace is still serialized with that
            // value.
            return blobData.Where(x => x.Id == blobId).Select(x => x.Url).FirstOrDefault();
        }

        /// <summary>
        /// This function is to send value of linearized XML file.
        /// </summary>
        /// <param name="blobData">A container object for storing ResourceId with its type info.</param>
        /// <param name="settingValue">Blob value for the setting that was used while uploading the XML file.</param>
        /// <returns>Linearized XML file value in text.</returns>
        /// <exception cref="System.FormatException">Thrown when the value cannot be parsed to a integer.</exception>
        private string GetXmlFileInTextFormat(List<BlobData> blobData, string settingValue)
        {
            if (!int.TryParse(settingValue, out int blobId))
            {
                throw new FormatException("settingValue is not a valid integer");
            }

            string xmlData;
            // No blob with a matching id, or a null stream, yields an empty string. The Replace
            // command is then still emitted, just with empty Data.
            Stream xmlStream = blobData.Where(x => x.Id == blobId).Select(x => x.Stream).FirstOrDefault();
            if (xmlStream == null)
            {
                return string.Empty;
            }

            // Disposing the reader also disposes the blob stream, so a given BlobData stream can
            // be read only once.
            using (StreamReader reader = new StreamReader(xmlStream, Encoding.UTF8))
            {
                xmlData = reader.ReadToEnd();
            }
            if (string.IsNullOrWhiteSpace(xmlData))
            {
                return string.Empty;
            }

            // The linearized XML is HTML-encoded so that its markup is carried as text inside the
            // Data element rather than as child nodes of the SyncML. For example, "<a/>" becomes
            // "&lt;a/&gt;".
            return HtmlEncoder.Default.Encode(LinearizeXml(xmlData));
        }

        /// <summary>
        /// This function is to linearize the XML file for SyncML generation.
        /// </summary>
        /// <param name="xml">XML file which needs to be linearized.</param>
        /// <returns>Linearized XML file value.</returns>
        private string LinearizeXml(string xml)
        {
            if (string.IsNullOrWhiteSpace(xml))
            {
                return xml;
            }

            StringBuilder stringBuilder = new StringBuilder(xml.Length);
            // XDocument.Parse throws XmlException on malformed XML, and that exception propagates
            // out of payload generation.
            XDocument firstDocument = XDocument.Parse(xml, LoadOptions.None);
            using (XmlWriter xmlWriter = XmlWriter.Create(stringBuilder, LinearizeXmlSettings))
            {
                firstDocument.WriteTo(xmlWriter);
            }

            return stringBuilder.ToString();
        }

        /// <summary>
        /// Get the unique identifiers from transaction provider. This identifier will be used in SyncML Atomic or replace pattern.
        /// </summary>
        /// <returns>the The transaction identifier.</returns>
        private string GetTransactionIdentifier()
        {
            if (!string.IsNullOrEmpty(commandPattern))
            {
                // With a prefix, the id becomes "prefix.id", for example prefix "5" and id "12"
                // give "5.12". Without a prefix, the raw id is used. commandPattern is instance
                // state set per call, so the same instance must not be used for two profiles at
                // once.
                return string.Format("{0}.{1}", commandPattern, transactionProvider.GetTransactionIdentifier);
            }
            else
            {
                return transactionProvider.GetTransactionIdentifier;
            }
        }

        /// <summary>
        /// Get Previous Value of the settingKey from previous Profile Payload.
        /// </summary>
        /// <param name="settingKey">Payload setting key.</param>
        /// <param name="previousOutValue">Previous installed value.</param>
        /// <returns>Return true or false based upon whether the node found or not.</returns>
        private bool TryGetValueOfPreviouslyInstalledSetting(string settingKey, out int previousOutValue)
        {
            // Every key listed maps to the same constant; only unlisted keys fall back to
            // DefaultValue.
            previousOutValue = this.GetDefaultValueForSetting(settingKey);
            // previousOutValue is pre-set to the setting's default, so a missing key leaves the
            // default in place. A value that fails to parse, however, overwrites it with 0,
            // because int.TryParse assigns 0 on failure. Either way the method returns false.
            return previousVersionSettings.TryGetValue(settingKey, out string previousValue) && int.TryParse(previousValue, out previousOutValue);
        }

        /// <summary>
        /// Get default value for given setting key.
        /// </summary>
        /// <param name="settingKey">Payload setting key.</param>
        /// <returns>Return Default of the setting.</returns>
        private int GetDefaultValueForSetting(string settingKey)
        {
            switch (settingKey)
            {
                case "LockScreenImageUrl":
                case "DesktopImageUrl":
                case "ImportEdgeAssets":
                case "StartLayout":
                    return (int)PersonalizationConstant.DefaultWhenSettingIsNotConfigured;
                case "DisableShowAppList":
                case "HideAppList":
                case "ForceStartSize":
                case "RemoveAllAppsButton":
                    return (int)PersonalizationConstant.DefaultWhenSettingIsNotConfigured;
                default:
                    return (int)DefaultValueToCompareWithConfiguredValue.DefaultValue;
            }
        }
    }
}
