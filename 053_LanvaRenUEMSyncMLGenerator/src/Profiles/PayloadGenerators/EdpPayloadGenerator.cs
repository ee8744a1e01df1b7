/*
 * Builds SyncML payloads that switch on Windows Enterprise Data Protection, and a payload that
 * switches it off again. GenerateInstallPayload first fills two tables that map setting names to
 * OMA-URI paths. It then walks each matching profile payload dictionary and turns each known entry
 * into a Replace command. App entries are parsed into AppLocker rule objects in four instance
 * lists, serialized to escaped XML, and written as up to four app policy commands. Instance fields
 * carry the current LocURI, data type and policy kind from the setting switch into
 * UpdatePayloadXml, so those steps must run in that order for each entry.
 */
namespace LanvaRen.UEM.SyncML.Generator.Profiles.PayloadGenerators
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Text.Encodings.Web;
    using System.Xml;
    using System.Xml.Serialization;

    using LanvaRen.UEM.SyncML.Generator.Implementations;
    using LanvaRen.UEM.SyncML.Generator.Interfaces;
    using LanvaRen.UEM.SyncML.Generator.Profiles.Enum;
    using LanvaRen.UEM.SyncML.Generator.Profiles.Interface;
    using IPayloadGenerator = LanvaRen.UEM.SyncML.Generator.Profiles.Interface.IPayloadGenerator;
    using LanvaRen.UEM.SyncML.Generator.Profiles.Model;
    using LanvaRen.UEM.SyncML.Generator.Profiles.PayloadGenerators.EdpXSD;
    using LanvaRen.UEM.SyncML.Generator.Xsd;

    public class EdpPayloadGenerator : IPayloadGenerator, IRemovePayloadGenerator
    {
        /// <summary>
        /// Non-exempt Exe rules: file path rules (type "1") and publisher rules of type "3"; these
        /// lists are never cleared, so rules build up across calls on one instance.
        /// </summary>
        private readonly ArrayList objectList = new ArrayList();

        /// <summary>
        /// Non-exempt Appx rules: store app rules (type "2") and publisher rules of any type other
        /// than "1", "2" or "3".
        /// </summary>
        private readonly ArrayList storeAppsList = new ArrayList();

        /// <summary>
        /// Exempt counterparts of objectList, written under the "{domain}EdpExempt" policy path.
        /// </summary>
        private readonly ArrayList exemptObjectList = new ArrayList();

        private readonly ArrayList exemptStoreAppsList = new ArrayList();

        private readonly ITransactionProvider transactionProvider;

        private readonly Dictionary<string, string> payloadSettings = new Dictionary<string, string>();

        private readonly Dictionary<string, string> networkPolicySettings = new Dictionary<string, string>();

        /// <summary>
        /// Set by GetAppData when the matching list is non-empty; UpdatePayloadXml reads these four
        /// flags to know which serialized collections appData holds, and in what order.
        /// </summary>
        private bool isDesktopApp;

        private bool isExemptDesktopApp;

        private bool isExemptStoreApp;

        private bool isStoreApp;

        /// <summary>
        /// LocURI of the entry being handled, set by the switch or GetCommandForSetting and read by
        /// UpdatePayloadXml.
        /// </summary>
        private string command;

        /// <summary>
        /// Optional prefix for command IDs; when set, each ID takes the form "prefix.id".
        /// </summary>
        private string commandPattern = string.Empty;

        /// <summary>
        /// Reset to Integer for every entry; only the string, certificate and app cases change it.
        /// </summary>
        private ProfileBaseCommandProcessor.MetaDataTypeEnum dataType;

        /// <summary>
        /// True for entries whose Replace is written without a Meta element.
        /// </summary>
        private bool isNetworkPolicy;

        /// <summary>
        /// Once set, app policies are not written again by this instance, even for later payloads.
        /// </summary>
        private bool isAppPolicyCreated;

        public EdpPayloadGenerator(ITransactionProvider transactionProvider = null)
        {
            // Falls back to a default TransactionProvider when none is injected.
            this.transactionProvider = transactionProvider ?? new TransactionProvider();
        }

        /// <summary>
        /// Always true, whatever the profile or device.
        /// </summary>
        public bool IsRemovePayloadCacheable => true;

        public string GenerateInstallPayload(ProfileContext profileContextData, DeviceContext deviceContext)
        {
            this.commandPattern = profileContextData.CommandPrefix;
            // Only payload dictionaries of the EDP payload type are processed; others in the
            // profile are ignored.
            var enterpriseDataProtectionPayload = profileContextData.ProfilePayloadSettings.ProfilePayload.Where(
                x => x["PayloadType"] == "com.lanvaren.windows.enterprisedataprotection");
            // Must run before generation, because GetCommandForSetting reads the tables this fills
            // for the given device family.
            this.AddSettingsAndUri(deviceContext.ModelFamily);
            var payloadXml = this.GenerateEdpPayloadXML(enterpriseDataProtectionPayload, profileContextData);
            return ProfileBaseCommandProcessor.FormatPayload(payloadXml.ToString());
        }

        public string GenerateRemovePayload(ProfileContext profileContextData, DeviceContext deviceContext)
        {
            this.commandPattern = profileContextData.CommandPrefix;
            // The remove payload only sets EDPEnforcementLevel to integer 0. The Replace reads its
            // command ID before the enclosing Atomic reads its own, so the two IDs are separate
            // reads.
            var settingXml = ProfileBaseCommandProcessor.ReplaceNodeSerializer(
                0,
                "./Device/Vendor/MSFT/EnterpriseDataProtection/Settings/EDPEnforcementLevel",
                ProfileBaseCommandProcessor.MetaDataTypeEnum.Integer,
                this.GetTransactionIdentifier());
            return ProfileBaseCommandProcessor.FormatPayload($"<Atomic><CmdID>{this.GetTransactionIdentifier()}</CmdID>{settingXml}</Atomic>");
        }

        /// <summary>
        /// The settings tables are emptied first, so the same instance can build a second payload.
        /// </summary>
        private void AddSettingsAndUri(ModelFamily deviceModel)
        {
            // Add throws on duplicate keys, so the tables must be emptied before they are filled
            // again.
            this.payloadSettings.Clear();
            this.networkPolicySettings.Clear();
            this.payloadSettings.Add("ApplicationDataProtectionLevel", "./Device/Vendor/MSFT/EnterpriseDataProtection/Settings/EDPEnforcementLevel");
            this.payloadSettings.Add("EnableProtectionUnderLock", "./Device/Vendor/MSFT/EnterpriseDataProtection/Settings/RequireProtectionUnderLockConfig");
            this.payloadSettings.Add("AllowDirectMemoryAccess", "./Vendor/MSFT/Policy/Config/DataProtection/AllowDirectMemoryAccess");
            this.payloadSettings.Add("ShowEdpIcons", "./Device/Vendor/MSFT/EnterpriseDataProtection/Settings/EDPShowIcons");
            this.payloadSettings.Add("RevokeOnUnenroll", "./Device/Vendor/MSFT/EnterpriseDataProtection/Settings/RevokeOnUnenroll");
            this.networkPolicySettings.Add("EnterpriseNetworkDomainNames", "./Vendor/MSFT/Policy/Config/NetworkIsolation/EnterpriseNetworkDomainNames");
            this.networkPolicySettings.Add("EnterpriseProxyServers", "./Vendor/MSFT/Policy/Config/NetworkIsolation/EnterpriseProxyServers");
            this.networkPolicySettings.Add("EnterpriseIPRange", "./Vendor/MSFT/Policy/Config/NetworkIsolation/EnterpriseIPRange");
            this.networkPolicySettings.Add("EnterpriseCloudResources", "./Vendor/MSFT/Policy/Config/NetworkIsolation/EnterpriseCloudResources");

            // Compares the enum's underlying values: AllowUserDecryption is mapped only for
            // families ordered before WINDOWS_11. For later families that key is treated as
            // unknown and skipped.
            if (deviceModel < ModelFamily.WINDOWS_11)
            {
                this.payloadSettings.Add("AllowUserDecryption", "./Device/Vendor/MSFT/EnterpriseDataProtection/Settings/AllowUserDecryption");
            }
        }

        private StringBuilder GenerateEdpPayloadXML(IEnumerable<Dictionary<string, string>> payloadGroups, ProfileContext profileContext)
        {
            var payload = new StringBuilder();
            // Stays empty until the EnterpriseAppTypeValues entry is seen; UpdatePayloadXml takes
            // the plain setting path while it is empty.
            var appData = new string[] { };
            // Carried across entries, so EnterpriseAppTypes must be enumerated before
            // EnterpriseAppTypeValues; otherwise GetAppData receives an empty type list.
            var appTypeValue = string.Empty;
            foreach (var profilePayload in payloadGroups)
            {
                // TryGetValue leaves these null when the key is absent; domain is later formatted
                // into the app policy paths.
                profilePayload.TryGetValue("PrimaryDomain", out var domain);
                // Must be present when app values are given, because UpdateAppListBasedOnType
                // splits it without a null check.
                profilePayload.TryGetValue("Exempt", out var exemptList);
                profilePayload.TryGetValue("EnterpriseProtectedDomainNames", out var enterpriseProtectedDomainNames);

                foreach (var payloadData in profilePayload)
                {
                    var key = payloadData.Key;
                    var value = payloadData.Value;
                    // Per-entry state is reset here so values from the previous entry don't carry
                    // over.
                    this.isNetworkPolicy = false;
                    this.dataType = ProfileBaseCommandProcessor.MetaDataTypeEnum.Integer;
                    var hasCommandForSetting = false;

                    switch (key)
                    {
                        case "EnterpriseAppTypes":
                            {
                                // Only stored; no command is written for the type list itself.
                                appTypeValue = value;
                                continue;
                            }

                        case "EnterpriseAppTypeValues":
                            this.command = "./Vendor/MSFT/AppLocker/EnterpriseDataProtection/{0}/EXE/Policy";
                            // Serializes the rule collections. UpdatePayloadXml, called below for
                            // this same entry, then writes app policy commands in place of this
                            // entry's own value.
                            appData = this.GetAppData(appTypeValue, value, exemptList).ToArray(typeof(string)) as string[];
                            this.dataType = ProfileBaseCommandProcessor.MetaDataTypeEnum.String;
                            break;

                        case "PrimaryDomain":
                            this.dataType = ProfileBaseCommandProcessor.MetaDataTypeEnum.String;
                            // When EnterpriseProtectedDomainNames is also given, that entry writes
                            // the primary domain too, so a second command for the same path is
                            // avoided here.
                            if (!string.IsNullOrEmpty(enterpriseProtectedDomainNames))
                            {
                                continue;
                            }

                            this.command = "./Device/Vendor/MSFT/EnterpriseDataProtection/Settings/EnterpriseProtectedDomainNames";
                            break;

                        case "DataRecoveryCertificateId":
                            this.command = "./Device/Vendor/MSFT/EnterpriseDataProtection/Settings/DataRecoveryCertificate";
                            this.dataType = ProfileBaseCommandProcessor.MetaDataTypeEnum.B64;
                            // An unparsable ID leaves certificateId at 0. With no matching
                            // certificate, FirstOrDefault yields null as the value.
                            int.TryParse(value, out var certificateId);
                            value = profileContext.CertificateData
                                .Where(x => x.Id == certificateId)
                                .Select(x => x.EncodedCertificate)
                                .FirstOrDefault();

                            break;

                        case "EnterpriseProtectedDomainNames":
                            this.command = "./Device/Vendor/MSFT/EnterpriseDataProtection/Settings/EnterpriseProtectedDomainNames";
                            this.isNetworkPolicy = true;
                            // The primary domain always comes first, for example domain "D" with
                            // names "N1|N2" gives "D|N1|N2", and an empty value gives just "D".
                            value = string.IsNullOrEmpty(value) ? domain : $"{domain}|{value}";

                            break;

                        default:
                            // Despite its name, the flag is true only when the key is in neither
                            // table.
                            hasCommandForSetting = this.GetCommandForSetting(payloadData.Key);
                            break;
                    }

                    // Writes only keys that map to a path. PayloadType, Exempt and any unmapped
                    // keys fall through GetCommandForSetting as unknown and are dropped.
                    if (key != "PayloadType" && !hasCommandForSetting)
                    {
                        this.UpdatePayloadXml(payload, appData, domain, value);
                    }
                }
            }

            return payload;
        }

        private bool GetCommandForSetting(string settingKey)
        {
            // The return value is inverted relative to a lookup: false means found and
            // this.command was set.
            var hasUnknownKey = false;

            if (this.payloadSettings.ContainsKey(settingKey))
            {
                this.command = this.payloadSettings[settingKey];
            }
            else if (this.networkPolicySettings.ContainsKey(settingKey))
            {
                this.command = this.networkPolicySettings[settingKey];
                // Network isolation settings are later serialized without Meta.
                this.isNetworkPolicy = true;
            }
            else
            {
                hasUnknownKey = true;
            }

            return hasUnknownKey;
        }

        private void UpdatePayloadXml(StringBuilder payloadBody, string[] appData, string domain, string value)
        {
            const string DesktopAppUriFormat = "./Vendor/MSFT/AppLocker/EnterpriseDataProtection/{0}/EXE/Policy";
            const string StoreAppUriFormat = "./Vendor/MSFT/AppLocker/EnterpriseDataProtection/{0}/StoreApps/Policy";

            // With domain "D" these become ".../D/EXE/Policy" and ".../D/StoreApps/Policy"; exempt
            // paths use "DEdpExempt" instead.
            var desktopUrlValue = string.Format(DesktopAppUriFormat, domain);
            var storeAppsPayloadUrlValue = string.Format(StoreAppUriFormat, domain);
            // Runs at most once per instance, as soon as appData has entries; the entry's own
            // value is not written on that call.
            if (!this.isAppPolicyCreated && appData.Length > 0)
            {
                this.dataType = ProfileBaseCommandProcessor.MetaDataTypeEnum.String;
                // appData holds only the collections that exist, in GetAppData's order. The
                // counter walks it in that same order, so with only store and exempt desktop
                // rules, index 0 is the store policy and index 1 is the exempt desktop one.
                var appCommandValue = 0;
                if (this.isDesktopApp)
                {
                    payloadBody.Append(this.GetCmdNode(appData[appCommandValue++], desktopUrlValue, this.dataType));
                }

                if (this.isStoreApp)
                {
                    payloadBody.Append(this.GetCmdNode(appData[appCommandValue++], storeAppsPayloadUrlValue, this.dataType));
                }

                if (this.isExemptDesktopApp)
                {
                    this.command = string.Format(DesktopAppUriFormat, $"{domain}EdpExempt");
                    payloadBody.Append(this.GetCmdNode(appData[appCommandValue++], this.command, this.dataType));
                }

                if (this.isExemptStoreApp)
                {
                    this.command = string.Format(StoreAppUriFormat, $"{domain}EdpExempt");
                    payloadBody.Append(this.GetCmdNode(appData[appCommandValue], this.command, this.dataType));
                }

                this.isAppPolicyCreated = true;
            }
            else
            {
                if (this.isNetworkPolicy)
                {
                    // Builds the same prefixed ID format as GetTransactionIdentifier.
                    var commandValue = string.IsNullOrEmpty(this.commandPattern)
                        ? this.transactionProvider.GetTransactionIdentifier
                        : $"{this.commandPattern}.{this.transactionProvider.GetTransactionIdentifier}";

                    payloadBody.Append(
                        ProfileBaseCommandProcessor.ReplaceNodeSerializerWithoutMeta(
                            value,
                            this.command,
                            commandValue));
                }
                else
                {
                    // Plain settings use the data type chosen in the switch, Integer unless a case
                    // changed it.
                    payloadBody.Append(this.GetCmdNode(value, this.command, this.dataType));
                }
            }
        }

        private RuleCollectionFilePathRule GenerateExeRuleObject(string value)
        {
            var filePathCondition = new RuleCollectionFilePathRuleConditionsFilePathCondition { Path = value };
            // Each rule gets its ID from the transaction provider.
            var id = this.transactionProvider.GetTransactionIdentifier;
            var description = string.Empty;
            // S-1-1-0 is the well-known Everyone SID, so the rule applies to all users.
            var userOrGroupSid = "S-1-1-0";

            return new RuleCollectionFilePathRule
            {
                Id = id,
                Action = "Allow",
                Name = filePathCondition.Path,
                Description = description,
                UserOrGroupSid = userOrGroupSid,
                Conditions = new RuleCollectionFilePathRuleConditions { FilePathCondition = filePathCondition }
            };
        }

        private RuleCollectionFilePublisherRule GenerateAppxRuleObject(string value)
        {
            var binaryVersionRange = new RuleCollectionFilePublisherRuleConditionsFilePublisherConditionBinaryVersionRange
            {
                HighSection = "*",
                LowSection = "*"
            };

            var filePublisherCondition = new RuleCollectionFilePublisherRuleConditionsFilePublisherCondition
            {
                BinaryVersionRange = binaryVersionRange,
                PublisherName = "*",
                ProductName = value.Contains("_") ? value.Split('_')[0] : value,
                BinaryName = "*"
            };

            var id = this.transactionProvider.GetTransactionIdentifier;
            var description = string.Empty;
            var userOrGroupSid = "S-1-1-0";

            return new RuleCollectionFilePublisherRule
            {
                Id = id,
                Name = value.Contains("_") ? value.Split('_')[0] : value,
                Description = description,
                UserOrGroupSid = userOrGroupSid,
                Action = "Allow",
                Conditions = new RuleCollectionFilePublisherRuleConditions { FilePublisherCondition = filePublisherCondition }
            };
        }

        private ArrayList GetAppData(string appType, string appValue, string exemptList)
        {
            // Fills the four rule lists first; the blocks below then read them.
            this.UpdateAppListBasedOnType(appType, appValue, exemptList);
            ArrayList appData = new ArrayList();
            // The four blocks run in a fixed order: desktop, store, exempt desktop, exempt store.
            // UpdatePayloadXml indexes appData in this same order, so the two must stay aligned.
            if (this.objectList.Count > 0)
            {
                var ruleCollection = new RuleCollection
                {
                    EnforcementMode = "Allow",
                    Type = "Exe",
                    Items = this.objectList.ToArray()
                };

                this.AddAppToTheList(ruleCollection, appData);
                this.isDesktopApp = true;
            }

            if (this.storeAppsList.Count > 0)
            {
                var ruleCollection = new RuleCollection
                {
                    EnforcementMode = "Allow",
                    Type = "Appx",
                    Items = this.storeAppsList.ToArray()
                };

                this.AddAppToTheList(ruleCollection, appData);
                this.isStoreApp = true;
            }

            if (this.exemptObjectList.Count > 0)
            {
                var ruleCollection = new RuleCollection
                {
                    EnforcementMode = "Allow",
                    Type = "Exe",
                    Items = this.exemptObjectList.ToArray()
                };

                this.AddAppToTheList(ruleCollection, appData);
                this.isExemptDesktopApp = true;
            }

            if (this.exemptStoreAppsList.Count > 0)
            {
                var ruleCollection = new RuleCollection
                {
                    EnforcementMode = "Allow",
                    Type = "Appx",
                    Items = this.exemptStoreAppsList.ToArray()
                };

                this.AddAppToTheList(ruleCollection, appData);
                this.isExemptStoreApp = true;
            }

            return appData;
        }

        private void AddAppToTheList(RuleCollection ruleCollection, ArrayList appList)
        {
            // Each collection becomes one string element of appList.
            var serializer = new XmlSerializer(typeof(RuleCollection));
            string xml;
            var xmlns = new XmlSerializerNamespaces();
            // Mapping the empty prefix to the empty namespace stops the serializer from adding the
            // xsi and xsd namespace declarations.
            xmlns.Add(string.Empty, string.Empty);
            var xmlStringBuilder = new StringBuilder();
            using (var stringWriter = new StringWriter())
            {
                using (var writer = XmlWriter.Create(stringWriter))
                {
                    serializer.Serialize(writer, ruleCollection, xmlns);
                    // StringWriter is UTF-16, which is why the declaration removed below names
                    // utf-16.
                    xml = stringWriter.ToString();
                }
            }

            xmlStringBuilder.Append(xml);
            xmlStringBuilder.Replace("<?xml version=\"1.0\" encoding=\"utf-16\"?>", string.Empty);
            // Escapes the markup so the rule XML goes into the command as text, not as child
            // elements. Quotes are then turned back into plain quote characters.
            var encoded = HtmlEncoder.Default.Encode(xmlStringBuilder.ToString()).Replace("&quot;", "\"");
            appList.Add(encoded);
        }

        private void UpdateAppListBasedOnType(string appType, string appValue, string exemptList)
        {
            // The three lists are parallel by index: types and exempt flags are comma separated,
            // values pipe separated. Values and flags need at least as many entries as types, or
            // indexing throws.
            var exemptValues = exemptList.Split(',');
            var applicationType = appType.Split(',');
            var applicationValue = appValue.Split('|');
            for (var iterator = 0; iterator < applicationType.Length; iterator++)
            {
                var type = applicationType[iterator];
                var value = applicationValue[iterator];
                var isExempt = exemptValues[iterator];
                if (type.Equals("1"))
                {
                    var exeRuleCollection = this.GenerateExeRuleObject(value);
                    // Convert.ToBoolean accepts only "true" or "false" text, ignoring case; any
                    // other flag text throws FormatException.
                    if (Convert.ToBoolean(isExempt))
                    {
                        this.exemptObjectList.Add(exeRuleCollection);
                    }
                    else
                    {
                        this.objectList.Add(exeRuleCollection);
                    }
                }
                else if (type.Equals("2"))
                {
                    var appxRuleCollection = this.GenerateAppxRuleObject(value);
                    if (Convert.ToBoolean(isExempt))
                    {
                        this.exemptStoreAppsList.Add(appxRuleCollection);
                    }
                    else
                    {
                        this.storeAppsList.Add(appxRuleCollection);
                    }
                }
                else
                {
                    // Every type other than "1" or "2" becomes a publisher rule.
                    this.AddPublisherApps(type, value, isExempt);
                }
            }
        }

        private void AddPublisherApps(string type, string value, string isExempt)
        {
            var publisherRuleCollection = this.GeneratePublisherRule(value);
            // Type "3" publisher rules join the Exe lists; every other type joins the Appx lists.
            if (type.Equals("3"))
            {
                if (Convert.ToBoolean(isExempt))
                {
                    this.exemptObjectList.Add(publisherRuleCollection);
                }
                else
                {
                    this.objectList.Add(publisherRuleCollection);
                }
            }
            else
            {
                if (Convert.ToBoolean(isExempt))
                {
                    this.exemptStoreAppsList.Add(publisherRuleCollection);
                }
                else
                {
                    this.storeAppsList.Add(publisherRuleCollection);
                }
            }
        }

        private RuleCollectionFilePublisherRule GeneratePublisherRule(string value)
        {
            var binaryVersionRange = new RuleCollectionFilePublisherRuleConditionsFilePublisherConditionBinaryVersionRange
            {
                HighSection = "*",
                LowSection = "*"
            };

            // Matches any product, binary and version from the given publisher.
            var filePublisherCondition = new RuleCollectionFilePublisherRuleConditionsFilePublisherCondition
            {
                BinaryVersionRange = binaryVersionRange,
                PublisherName = value,
                ProductName = "*",
                BinaryName = "*"
            };

            var id = this.transactionProvider.GetTransactionIdentifier;
            var description = string.Empty;
            var userOrGroupSid = "S-1-1-0";

            return new RuleCollectionFilePublisherRule
            {
                Id = id,
                Name = "*",
                Description = description,
                UserOrGroupSid = userOrGroupSid,
                Action = "Allow",
                Conditions = new RuleCollectionFilePublisherRuleConditions { FilePublisherCondition = filePublisherCondition }
            };
        }

        private string GetCmdNode(
            object data,
            string locUri,
            ProfileBaseCommandProcessor.MetaDataTypeEnum type,
            bool isEncodingRequired = false)
        {
            // Reads a fresh prefixed command ID for every node it builds.
            var commandValue = this.GetTransactionIdentifier();
            return ProfileBaseCommandProcessor.ReplaceNodeSerializer(data, locUri, type, isEncodingRequired, commandValue);
        }

        private string GetTransactionIdentifier()
        {
            // With prefix "P" and provider ID "17", this yields "P.17"; with no prefix, just "17".
            return string.IsNullOrEmpty(this.commandPattern)
                       ? this.transactionProvider.GetTransactionIdentifier
                       : $"{this.commandPattern}.{this.transactionProvider.GetTransactionIdentifier}";
        }
    }
}
