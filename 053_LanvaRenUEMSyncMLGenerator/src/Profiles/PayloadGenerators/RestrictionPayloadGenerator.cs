/*
 * Builds SyncML command text that applies or reverts Windows device restriction settings for
 * groups whose PayloadType is the restrictions type. GenerateInstallPayload emits an OS version
 * Get, then CIMv2 Replace commands for the Windows 8.1 settings, then Policy CSP Replace commands
 * for the desktop settings. GenerateRemovePayload emits the same Get, then, for each group,
 * Replace commands with fixed reset values or Delete commands. Payload keys map to policy URIs
 * through two dictionaries filled once in the constructor. Each public call first stores the
 * profile's command prefix in a field that every command ID reads, so calls on one instance must
 * not overlap.
 */
using Newtonsoft.Json;
using LanvaRen.UEM.SyncML.Generator.Implementations;
using LanvaRen.UEM.SyncML.Generator.Interfaces;
using LanvaRen.UEM.SyncML.Generator.Profiles.Enum;
using LanvaRen.UEM.SyncML.Generator.Profiles.Helper;
using LanvaRen.UEM.SyncML.Generator.Profiles.Interface;
using IPayloadGenerator = LanvaRen.UEM.SyncML.Generator.Profiles.Interface.IPayloadGenerator;
using LanvaRen.UEM.SyncML.Generator.Profiles.Model;
using LanvaRen.UEM.SyncML.Generator.Xsd;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text;

namespace LanvaRen.UEM.SyncML.Generator.Profiles.PayloadGenerators
{
    public class RestrictionPayloadGenerator : IPayloadGenerator, IRemovePayloadGenerator
    {
        /// <summary>
        /// Source of the transaction identifiers used in every CmdID; the constructor falls back to
        /// a new TransactionProvider when none is injected.
        /// </summary>
        private readonly ITransactionProvider transactionProvider;
        /// <summary>
        /// Payload key to Policy CSP URI map shared by both paths: install looks up keys here
        /// through AppendSettingFromDictionary, and removal uses it in its default case to send a
        /// Replace with value 1.
        /// </summary>
        private readonly Dictionary<string, string> payloadSettings = new Dictionary<string, string>();
        /// <summary>
        /// Keys that map to a URI only for Windows 10 desktop and later; only the install path
        /// reads this map, and only when the model family is at least WindowsDesktop10.
        /// </summary>
        private readonly Dictionary<string, string> payloadSettingsForWindows10 = new Dictionary<string, string>();
        /// <summary>
        /// Prefix for command IDs; it starts empty, so IDs carry no prefix until a generate call
        /// sets it from the profile context.
        /// </summary>
        private string commandPattern = string.Empty;

        /// <summary>
        /// The transactionProvider parameter is optional so tests can inject a provider.
        /// </summary>
        public RestrictionPayloadGenerator(ITransactionProvider transactionProvider = null)
        {
            // Fills both maps; Dictionary.Add throws ArgumentException on a repeated key, so each
            // key may appear only once in AddPayloadSettings.
            AddPayloadSettings();
            this.transactionProvider = transactionProvider ?? new TransactionProvider();
        }

        /// <inheritdoc />
        public bool IsRemovePayloadCacheable => true;

        /// <summary>
        /// Generates the Restrictions Payload for device install
        /// </summary>
        /// <param name="profileContextData">inbound profile context data</param>
        /// <param name="deviceContext">Device context data</param>
        /// <returns>SyncML xml as string</returns>
        public string GenerateInstallPayload(ProfileContext profileContextData, DeviceContext deviceContext)
        {
            // Must be set before FetchWindowsDesktopOsInfo and any GetCmdNode call, because both
            // read it to build CmdIDs.
            this.commandPattern = profileContextData.CommandPrefix;
            StringBuilder profilePayloadBuilder = new StringBuilder();

            // Get OS version build number 
            string osVersionBuildNumber = this.FetchWindowsDesktopOsInfo();
            profilePayloadBuilder.Append(osVersionBuildNumber);

            // The string indexer throws KeyNotFoundException if a group has no PayloadType key;
            // groups of any other type are left out of both sections.
            var restrictionPayloads = profileContextData.ProfilePayloadSettings.ProfilePayload.Where(x => x["PayloadType"] == "com.lanvaren.winrt.restrictions").ToArray();
            // The Windows 8.1 section reads only its three CIMv2 keys from each group and ignores
            // the rest.
            profilePayloadBuilder.Append(this.GenerateWindows81RestrictionXml(restrictionPayloads));
            // The model family decides whether the Windows 10 only keys (AllowWindowsTips,
            // AllowDeveloperTools) produce commands.
            profilePayloadBuilder.Append(this.GenerateWindows10DesktopRestrictionXml(restrictionPayloads, deviceContext.ModelFamily));
            return profilePayloadBuilder.ToString();
        }

        /// <summary>
        /// Generates the Restrictions Payload for device removal
        /// </summary>
        /// <param name="profileContextData">inbound profile context data</param>
        /// <param name="deviceContext">Device context data</param>
        /// <returns>SyncML xml as string</returns>
        public string GenerateRemovePayload(ProfileContext profileContextData, DeviceContext deviceContext)
        {
            // Stored before the OS Get and the per-group removal XML are built, since both derive
            // their CmdIDs from it.
            this.commandPattern = profileContextData.CommandPrefix;
            // Every restriction payload group is used for removal, in its original order. If none
            // exists, only the OS version Get is produced.
            var restrictionPayloads = profileContextData.ProfilePayloadSettings.ProfilePayload.Where(x => x["PayloadType"] == "com.lanvaren.winrt.restrictions").ToArray();
            StringBuilder profilePayloadBuilder = new StringBuilder();
            string osVersionBuildNumber = this.FetchWindowsDesktopOsInfo();
            profilePayloadBuilder.Append(osVersionBuildNumber);
            foreach (var profilePayload in restrictionPayloads)
            {
                // Each group becomes its own formatted block, so two groups with the same key
                // produce two reset commands for that key.
                profilePayloadBuilder.Append(this.GenerateDesktopProfileRemovalXml(profilePayload, deviceContext.ModelFamily));
            }
            return profilePayloadBuilder.ToString();
        }

        /// <summary>
        /// Generates the Restrictions Payload for desktop profile removal
        /// </summary>
        /// <param name="settings">Dictionary list of payload settings</param>
        /// <param name="windowsModelFamily">Windows model family</param>
        /// <returns>SyncML XML as string</returns>
        private string GenerateDesktopProfileRemovalXml(Dictionary<string, string> settings, ModelFamily windowsModelFamily)
        {
            // Replace commands and Delete commands are collected separately so that all Replaces
            // come before all Deletes in the result, whatever order the keys arrive in.
            var commandBuilder = new StringBuilder();
            var deleteCommandXmlBuilder = new StringBuilder();

            // Only the key of each entry matters here; the stored value is ignored and a fixed
            // reset value is written instead.
            foreach (var data in settings)
            {
                switch (data.Key)
                {
                    // Explicit cases run before the default lookup, so a key that is also in
                    // payloadSettings gets the value chosen here rather than the default Replace
                    // with 1.
                    case "AllowLocation":
                        commandBuilder.Append(ProfileBaseCommandProcessor.ReplaceNodeSerializer(
                            1,
                            "./Vendor/MSFT/Policy/Config/System/AllowLocation",
                            ProfileBaseCommandProcessor.MetaDataTypeEnum.Integer,
                            this.GetIdentifier()));
                        break;
                    // RequireProvisioningPackageSignature is also in payloadSettings, but this
                    // case wins, so removal writes 0 instead of the default 1.
                    case "RequireProvisioningPackageSignature":
                        commandBuilder.Append(ProfileBaseCommandProcessor.ReplaceNodeSerializer(
                        0,
                        "./Vendor/MSFT/Policy/Config/Security/RequireProvisioningPackageSignature",
                        ProfileBaseCommandProcessor.MetaDataTypeEnum.Integer,
                        this.GetIdentifier()));
                        break;
                    // Bluetooth is reset to 2, the same number the install path writes when the
                    // setting is true.
                    case "AllowBluetooth":
                        commandBuilder.Append(ProfileBaseCommandProcessor.ReplaceNodeSerializer(
                            2,
                            "./Vendor/MSFT/Policy/Config/Connectivity/AllowBluetooth",
                            ProfileBaseCommandProcessor.MetaDataTypeEnum.Integer,
                            this.GetIdentifier()));
                        break;
                    case "AllowWindowsTips":
                        // Relies on the ModelFamily enum order: any family at or above
                        // WindowsDesktop10 gets the reset; earlier families get nothing for this
                        // key.
                        if (windowsModelFamily >= ModelFamily.WindowsDesktop10)
                        {
                            commandBuilder.Append(
                                ProfileBaseCommandProcessor.ReplaceNodeSerializer(
                                1,
                                "./Vendor/MSFT/Policy/Config/Experience/AllowWindowsTips",
                                ProfileBaseCommandProcessor.MetaDataTypeEnum.Integer,
                                this.GetIdentifier()));
                        }
                        break;
                    // Also listed in payloadSettings; this case makes removal write 0 rather than
                    // 1, and the next case does the same for RestrictAppToSystemVolume.
                    case "RestrictAppDataToSystemVolume":
                        commandBuilder.Append(
                              ProfileBaseCommandProcessor.ReplaceNodeSerializer(
                              0,
                              "./Vendor/MSFT/Policy/Config/ApplicationManagement/RestrictAppDataToSystemVolume",
                              ProfileBaseCommandProcessor.MetaDataTypeEnum.Integer,
                              this.GetIdentifier()));
                        break;
                    case "RestrictAppToSystemVolume":
                        commandBuilder.Append(
                             ProfileBaseCommandProcessor.ReplaceNodeSerializer(
                             0,
                             "./Vendor/MSFT/Policy/Config/ApplicationManagement/RestrictAppToSystemVolume",
                             ProfileBaseCommandProcessor.MetaDataTypeEnum.Integer,
                             this.GetIdentifier()));
                        break;
                    // Although AllowAutofill is in payloadSettings, this case sends a Delete of
                    // the policy node instead of a Replace.
                    case "AllowAutofill":
                        deleteCommandXmlBuilder.Append(PayloadXsdHelper.DeleteNodeSerializer("./Vendor/MSFT/Policy/Config/Browser/AllowAutofill", this.GetIdentifier()));
                        break;
                    // The payload key has an underscore, but the node written is
                    // Browser/AllowCookies.
                    case "Allow_Cookies":
                        deleteCommandXmlBuilder.Append(PayloadXsdHelper.DeleteNodeSerializer("./Vendor/MSFT/Policy/Config/Browser/AllowCookies", this.GetIdentifier()));
                        break;
                    case "AllowDeveloperTools":
                        // Same family gate as AllowWindowsTips; older desktops get no command for
                        // this key.
                        if (windowsModelFamily >= ModelFamily.WindowsDesktop10)
                        {
                            commandBuilder.Append(
                                ProfileBaseCommandProcessor.ReplaceNodeSerializer(
                                        1,
                                        "./Vendor/MSFT/Policy/Config/Browser/AllowDeveloperTools",
                                        ProfileBaseCommandProcessor.MetaDataTypeEnum.Integer,
                                        this.GetIdentifier()));
                        }
                        break;
                    case "AllowDoNotTrack":
                        deleteCommandXmlBuilder.Append(PayloadXsdHelper.DeleteNodeSerializer("./Vendor/MSFT/Policy/Config/Browser/AllowDoNotTrack", this.GetIdentifier()));
                        break;
                    case "AllowPasswordManager":
                        deleteCommandXmlBuilder.Append(PayloadXsdHelper.DeleteNodeSerializer("./Vendor/MSFT/Policy/Config/Browser/AllowPasswordManager", this.GetIdentifier()));
                        break;
                    case "AllowPopups":
                        deleteCommandXmlBuilder.Append(PayloadXsdHelper.DeleteNodeSerializer("./Vendor/MSFT/Policy/Config/Browser/AllowPopups", this.GetIdentifier()));
                        break;
                    case "AllowSearchSuggestionsInAddressBar":
                        deleteCommandXmlBuilder.Append(PayloadXsdHelper.DeleteNodeSerializer("./Vendor/MSFT/Policy/Config/Browser/AllowSearchSuggestionsinAddressBar", this.GetIdentifier()));
                        break;
                    case "AllowSmartScreen":
                        deleteCommandXmlBuilder.Append(PayloadXsdHelper.DeleteNodeSerializer("./Vendor/MSFT/Policy/Config/Browser/AllowSmartScreen", this.GetIdentifier()));
                        break;
                    // Reset to 0, the value the install path writes when the setting is true.
                    case "SendIntranetTrafficToInternetExplorer":
                        commandBuilder.Append(
                            ProfileBaseCommandProcessor.ReplaceNodeSerializer(
                                0,
                                "./Vendor/MSFT/Policy/Config/Browser/SendIntranetTraffictoInternetExplorer",
                                ProfileBaseCommandProcessor.MetaDataTypeEnum.Integer,
                                this.GetIdentifier()));
                        break;
                    // Telemetry is removed with a Delete, not reset to a value.
                    case "AllowTelemetry":
                        deleteCommandXmlBuilder.Append(
                            PayloadXsdHelper.DeleteNodeSerializer(
                                    "./Vendor/MSFT/Policy/Config/System/AllowTelemetry",
                                    this.GetIdentifier()));
                        break;
                    // The three CIMv2 keys revert the Windows 8.1 commands: roaming and
                    // SmartScreen become true and UAC status becomes 1, whatever the group held.
                    case "allowRoamingData":
                        commandBuilder.Append(ProfileBaseCommandProcessor.ReplaceNodeSerializer(
                                                        true,
                                                        "./cimv2/MDM_Restrictions/MDM_Restrictions.Key=%221%22/DataRoamingEnabled",
                                                        ProfileBaseCommandProcessor.MetaDataTypeEnum.Boolean,
                                                        this.GetIdentifier()));
                        break;
                    case "EnableSmartScreen":
                        commandBuilder.Append(ProfileBaseCommandProcessor.ReplaceNodeSerializer(
                                                     true,
                                                     "./cimv2/MDM_Restrictions/MDM_Restrictions.Key=%221%22/SmartScreenEnabled",
                                                     ProfileBaseCommandProcessor.MetaDataTypeEnum.Boolean,
                                                     this.GetIdentifier()));
                        break;
                    case "UserAccountControlSetting":
                        commandBuilder.Append(ProfileBaseCommandProcessor.ReplaceNodeSerializer(
                                                     1,
                                                     "./cimv2/MDM_Restrictions/MDM_Restrictions.Key=%221%22/UserAccountControlStatus",
                                                     ProfileBaseCommandProcessor.MetaDataTypeEnum.Integer,
                                                     this.GetIdentifier()));
                        break;
                    // Keys found neither here nor in payloadSettings, such as PayloadType or
                    // EnterpriseSiteListUrl, produce no removal command.
                    default:
                        if (this.payloadSettings.ContainsKey(data.Key))
                        {
                            // AllowLanguage also resets AllowRegion, written just before the
                            // AllowLanguage Replace; the install path writes them in the opposite
                            // order.
                            if (data.Key.Equals("AllowLanguage"))
                            {
                                commandBuilder.Append(
                                ProfileBaseCommandProcessor.ReplaceNodeSerializer(
                                1,
                                "./Vendor/MSFT/Policy/Config/Settings/AllowRegion",
                                ProfileBaseCommandProcessor.MetaDataTypeEnum.Integer,
                                this.GetIdentifier()));
                            }

                            commandBuilder.Append(ProfileBaseCommandProcessor.ReplaceNodeSerializer(
                                1,
                                this.payloadSettings[data.Key],
                                ProfileBaseCommandProcessor.MetaDataTypeEnum.Integer,
                                this.GetIdentifier()));
                        }

                        break;
                }
            }

            // FormatPayload gets all Replaces followed by all Deletes as one string.
            return ProfileBaseCommandProcessor.FormatPayload(new StringBuilder().Append(commandBuilder).Append(deleteCommandXmlBuilder).ToString());
        }

        /// <summary>
        /// Builds the Get command that reads the operating system version of the device.
        /// </summary>
        /// <returns>SyncML XML for OS</returns>
        private string FetchWindowsDesktopOsInfo()
        {
            // Builds the CmdID the same way as GetIdentifier: prefix "5" and identifier "12" give
            // "5.12", and an empty or null prefix gives just "12".
            var commandId = string.IsNullOrEmpty(this.commandPattern) ? this.transactionProvider.GetTransactionIdentifier : $"{this.commandPattern}.{this.transactionProvider.GetTransactionIdentifier}";
            // A single Get that reads the OS version property of the Win32_OperatingSystem
            // instance.
            return $"<Get><CmdID>{commandId}</CmdID><Item><Target><LocURI>./cimv2/Win32_OperatingSystem/Win32_OperatingSystem=%40/Version</LocURI></Target></Item></Get>";
        }

        /// <summary>
        /// Map each payload key to its equivalent policy URI.
        /// </summary>
        private void AddPayloadSettings()
        {
            // Keys are the payload names and values are full LocURIs; several names differ from
            // their URIs, for example AllowMdmUnEnrollment points to AllowManualMDMUnenrollment.
            this.payloadSettings.Add("AllowUserBlockOfProjectionPane", "./Vendor/MSFT/Policy/Config/Experience/AllowProjectionPane");
            this.payloadSettings.Add("AllowMdmUnEnrollment", "./Vendor/MSFT/Policy/Config/Experience/AllowManualMDMUnenrollment");
            this.payloadSettings.Add("AllowAddProvisioningPackage", "./Vendor/MSFT/Policy/Config/Security/AllowAddProvisioningPackage");
            this.payloadSettings.Add("AllowRemoveProvisioningPackage", "./Vendor/MSFT/Policy/Config/Security/AllowRemoveProvisioningPackage");
            this.payloadSettings.Add("RequireProvisioningPackageSignature", "./Vendor/MSFT/Policy/Config/Security/RequireProvisioningPackageSignature");

            // Settings node
            this.payloadSettings.Add("AllowAutoPlay", "./Vendor/MSFT/Policy/Config/Settings/AllowAutoPlay");
            this.payloadSettings.Add("AllowDataSense", "./Vendor/MSFT/Policy/Config/Settings/AllowDataSense");
            this.payloadSettings.Add("AllowDateTime", "./Vendor/MSFT/Policy/Config/Settings/AllowDateTime");
            this.payloadSettings.Add("AllowPowerSleep", "./Vendor/MSFT/Policy/Config/Settings/AllowPowerSleep");
            this.payloadSettings.Add("AllowSignInOptions", "./Vendor/MSFT/Policy/Config/Settings/AllowSignInOptions");
            this.payloadSettings.Add("AllowVpn", "./Vendor/MSFT/Policy/Config/Settings/AllowVPN");
            this.payloadSettings.Add("AllowWorkplace", "./Vendor/MSFT/Policy/Config/Settings/AllowWorkplace");
            this.payloadSettings.Add("AllowYourAccount", "./Vendor/MSFT/Policy/Config/Settings/AllowYourAccount");

            // Bluetooth node
            this.payloadSettings.Add("AllowAdvertising", "./Vendor/MSFT/Policy/Config/Bluetooth/AllowAdvertising");
            this.payloadSettings.Add("AllowDiscoverableMode", "./Vendor/MSFT/Policy/Config/Bluetooth/AllowDiscoverableMode");

            // Camera node
            this.payloadSettings.Add("AllowCamera", "./Vendor/MSFT/Policy/Config/Camera/AllowCamera");

            // Experience node
            this.payloadSettings.Add("AllowCortana", "./Vendor/MSFT/Policy/Config/Experience/AllowCortana");
            this.payloadSettings.Add("AllowDeviceDiscovery", "./Vendor/MSFT/Policy/Config/Experience/AllowDeviceDiscovery");

            // TextInput node
            this.payloadSettings.Add("AllowImeLogging", "./Vendor/MSFT/Policy/Config/TextInput/AllowIMELogging");
            this.payloadSettings.Add("AllowImeNetworkAccess", "./Vendor/MSFT/Policy/Config/TextInput/AllowIMENetworkAccess");

            // Search
            this.payloadSettings.Add("AllowSearchToUseLocation", "./Vendor/MSFT/Policy/Config/Search/AllowSearchToUseLocation");

            // System
            this.payloadSettings.Add("AllowStorageCard", "./Vendor/MSFT/Policy/Config/System/AllowStorageCard");
            // Listed under System, but the URI points to the Experience node.
            this.payloadSettings.Add("AllowSyncMySettings", "./Vendor/MSFT/Policy/Config/Experience/AllowSyncMySettings");

            // Application management
            this.payloadSettings.Add("AllowAllTrustedApps", "./Vendor/MSFT/Policy/Config/ApplicationManagement/AllowAllTrustedApps");
            this.payloadSettings.Add("AllowAppStoreAutoUpdates", "./Vendor/MSFT/Policy/Config/ApplicationManagement/AllowAppStoreAutoUpdate");
            this.payloadSettings.Add("AllowDeveloperUnlock", "./Vendor/MSFT/Policy/Config/ApplicationManagement/AllowDeveloperUnlock");
            this.payloadSettings.Add("AllowGameDvr", "./Vendor/MSFT/Policy/Config/ApplicationManagement/AllowGameDVR");
            this.payloadSettings.Add("AllowSharedUserAppData", "./Vendor/MSFT/Policy/Config/ApplicationManagement/AllowSharedUserAppData");
            this.payloadSettings.Add("RestrictAppDataToSystemVolume", "./Vendor/MSFT/Policy/Config/ApplicationManagement/RestrictAppDataToSystemVolume");
            this.payloadSettings.Add("RestrictAppToSystemVolume", "./Vendor/MSFT/Policy/Config/ApplicationManagement/RestrictAppToSystemVolume");

            // WiFi
            this.payloadSettings.Add("AllowAutoConnectToWifiHotspots", "./Vendor/MSFT/Policy/Config/WiFi/AllowAutoConnectToWiFiSenseHotspots");

            // Connectivity
            this.payloadSettings.Add("AllowCellularDataOnRoaming", "./Vendor/MSFT/Policy/Config/Connectivity/AllowCellularDataRoaming");
            // Grouped with Connectivity, but the URI points to the WiFi node.
            this.payloadSettings.Add("AllowInternetSharing", "./Vendor/MSFT/Policy/Config/WiFi/AllowInternetSharing");
            this.payloadSettings.Add("AllowVpnOverCellular", "./Vendor/MSFT/Policy/Config/Connectivity/AllowVPNOverCellular");
            this.payloadSettings.Add("AllowVpnRoamingOverCellular", "./Vendor/MSFT/Policy/Config/Connectivity/AllowVPNRoamingOverCellular");

            // Browser
            this.payloadSettings.Add("AllowAutofill", "./Vendor/MSFT/Policy/Config/Browser/AllowAutofill");
            this.payloadSettings.Add("AllowDoNotTrack", "./Vendor/MSFT/Policy/Config/Browser/AllowDoNotTrack");
            this.payloadSettings.Add("AllowPasswordManager", "./Vendor/MSFT/Policy/Config/Browser/AllowPasswordManager");
            this.payloadSettings.Add("AllowSearchSuggestionsInAddressBar", "./Vendor/MSFT/Policy/Config/Browser/AllowSearchSuggestionsinAddressBar");
            this.payloadSettings.Add("AllowSmartScreen", "./Vendor/MSFT/Policy/Config/Browser/AllowSmartScreen");

            // AllowLanguage also triggers an AllowRegion command in both paths.
            this.payloadSettings.Add("AllowLanguage", "./Vendor/MSFT/Policy/Config/Settings/AllowLanguage");

            // Payload Settings for Windows 10
            this.payloadSettingsForWindows10.Add("AllowWindowsTips", "./Vendor/MSFT/Policy/Config/Experience/AllowWindowsTips");

            // The install path reaches these two keys only through AppendSettingFromDictionary;
            // removal handles them in explicit cases with its own family check.
            this.payloadSettingsForWindows10.Add("AllowDeveloperTools", "./Vendor/MSFT/Policy/Config/Browser/AllowDeveloperTools");
        }

        /// <summary>
        /// Generate XML for Device Restriction Profile
        /// </summary>
        /// <param name="payloadGroups">payload groups for device context</param>
        /// <param name="windowsModelFamily">Windows model family </param>
        /// <returns>Generated XML as strings</returns>
        private string GenerateWindows10DesktopRestrictionXml(IEnumerable<Dictionary<string, string>> payloadGroups, ModelFamily windowsModelFamily)
        {
            // Commands from all groups are gathered into one buffer and formatted once at the end.
            StringBuilder xml = new StringBuilder();
            foreach (var profilePayload in payloadGroups)
            {
                foreach (KeyValuePair<string, string> pair in profilePayload)
                {
                    // Normalises booleans: "true" in any case gives "1", and anything else,
                    // including "false", "2" or an empty string, gives "0". A null value throws
                    // NullReferenceException here before any key is checked.
                    var value = pair.Value.ToLower().Equals("true") ? "1" : "0";

                    switch (pair.Key)
                    {
                        case "AllowLocation":
                            // Accepts a boolean or an integer: "True" passes TryParse and becomes
                            // 1, "2" fails TryParse and is parsed as 2, and a value like "yes"
                            // makes int.Parse throw FormatException.
                            xml.Append(this.GetCmdNode(bool.TryParse(pair.Value, out _) ? int.Parse(value) : int.Parse(pair.Value), "./Vendor/MSFT/Policy/Config/System/AllowLocation", ProfileBaseCommandProcessor.MetaDataTypeEnum.Integer));
                            break;

                        case "AllowTelemetry":
                            // The raw value must be an integer string; "true" would make int.Parse
                            // throw FormatException.
                            xml.Append(this.GetCmdNode(int.Parse(pair.Value), "./Vendor/MSFT/Policy/Config/System/AllowTelemetry", ProfileBaseCommandProcessor.MetaDataTypeEnum.Integer));
                            break;

                        case "AllowBluetooth":
                                // Maps true to 2 and everything else to 0, so "false" and "1" both
                                // give 0 because only "true" set value to "1".
                                xml.Append(this.GetCmdNode(value.ToLower().Equals("1") ? 2 : 0, "./Vendor/MSFT/Policy/Config/Connectivity/AllowBluetooth", ProfileBaseCommandProcessor.MetaDataTypeEnum.Integer));
                            break;

                        case "Allow_Cookies":
                            // Like AllowTelemetry, this takes the integer as given and does not
                            // pass it through the true/false normalisation.
                            xml.Append(this.GetCmdNode(int.Parse(pair.Value), "./Vendor/MSFT/Policy/Config/Browser/AllowCookies", ProfileBaseCommandProcessor.MetaDataTypeEnum.Integer));
                            break;

                        case "AllowPopups":
                            // The value is inverted: "true" gives 0 and anything else gives 1.
                            xml.Append(this.GetCmdNode(!value.Equals("1") ? 1 : 0, "./Vendor/MSFT/Policy/Config/Browser/AllowPopups", ProfileBaseCommandProcessor.MetaDataTypeEnum.Integer));
                            break;

                        case "SendIntranetTrafficToInternetExplorer":
                            xml.Append(
                                this.GetCmdNode(
                                    !value.Equals("1") ? 1 : 0,
                                    "./Vendor/MSFT/Policy/Config/Browser/SendIntranetTraffictoInternetExplorer",
                                    ProfileBaseCommandProcessor.MetaDataTypeEnum.Integer));
                            break;

                        case "EnterpriseSiteListUrl":
                            // Passed through as a string with String meta type; no parsing
                            // happens, so any text, including an empty one, is sent as is.
                            xml.Append(
                            this.GetCmdNode(
                                pair.Value,
                                "./Vendor/MSFT/Policy/Config/Browser/EnterpriseModeSiteList",
                                ProfileBaseCommandProcessor.MetaDataTypeEnum.String));
                            break;

                        default:
                            // Only the normalised "1" or "0" is passed on, so the int.Parse calls
                            // in the helper cannot fail; keys with no mapping, such as
                            // PayloadType, produce nothing.
                            this.AppendSettingFromDictionary(xml, pair.Key, value, windowsModelFamily);
                            break;
                    }
                }
            }

            return ProfileBaseCommandProcessor.FormatPayload(xml.ToString());
        }

        /// <summary>
        /// Append setting Uri depending on the settings node base on whether it's for Windows 10 or not.
        /// </summary>
        /// <param name="xml">The xml to generate</param>
        /// <param name="settingKey">The setting that needs to be appended.</param>
        /// <param name="data">The data/value for the setting key.</param>
        /// <param name="windowsModelFamily">The Windows model family to check if it's Windows 10, etc.</param>
        private void AppendSettingFromDictionary(StringBuilder xml, string settingKey, string data, ModelFamily windowsModelFamily)
        {
            // An empty URI means no mapping, and no command is written.
            string settingUri = string.Empty;
            // payloadSettings is checked first, so a key in both maps always uses the general URI
            // without a family check.
            if (this.payloadSettings.ContainsKey(settingKey))
            {
                settingUri = this.payloadSettings[settingKey];
            }
            else if (this.payloadSettingsForWindows10.ContainsKey(settingKey) && windowsModelFamily >= ModelFamily.WindowsDesktop10)
            {
                settingUri = this.payloadSettingsForWindows10[settingKey];
            }

            if (!string.IsNullOrEmpty(settingUri))
            {
                // data is "1" or "0" from the caller's normalisation, giving an Integer Replace of
                // 1 or 0.
                xml.Append(this.GetCmdNode(int.Parse(data), settingUri, ProfileBaseCommandProcessor.MetaDataTypeEnum.Integer));
                // AllowRegion gets the same 1 or 0 as AllowLanguage and is written right after it.
                if (settingKey.Equals("AllowLanguage"))
                {
                    xml.Append(this.GetCmdNode(int.Parse(data), "./Vendor/MSFT/Policy/Config/Settings/AllowRegion", ProfileBaseCommandProcessor.MetaDataTypeEnum.Integer));
                }
            }
        }

        /// <summary>
        /// Generates the XML for Restrictions on Windows 8.1 devices
        /// </summary>
        /// <param name="payloadGroups">Restriction payload groups</param>
        /// <returns>returns SyncML profile XML as string</returns>
        private string GenerateWindows81RestrictionXml(IEnumerable<Dictionary<string, string>> payloadGroups)
        {
            // Starts from its own OS version Get, so the install payload holds this Get in
            // addition to the one GenerateInstallPayload adds first.
            var restrictionXml = new StringBuilder(this.FetchWindowsDesktopOsInfo());

            // Each group is checked for the three keys in a fixed order (SmartScreen, UAC,
            // roaming), whatever order the group stores them in.
            foreach (var payloadGroup in payloadGroups)
            {
                if (payloadGroup.ContainsKey("EnableSmartScreen"))
                {
                    // bool.Parse accepts only "true" or "false" in any case and throws
                    // FormatException otherwise, unlike the Windows 10 path, which turns unknown
                    // text into 0.
                    restrictionXml.Append(this.GetCmdNode(bool.Parse(payloadGroup["EnableSmartScreen"]), "./cimv2/MDM_Restrictions/MDM_Restrictions.Key=%221%22/SmartScreenEnabled", ProfileBaseCommandProcessor.MetaDataTypeEnum.Boolean));
                }

                if (payloadGroup.ContainsKey("UserAccountControlSetting"))
                {
                    // The UAC level must be an integer string; it is written unchanged as the
                    // UserAccountControlStatus value.
                    restrictionXml.Append(this.GetCmdNode(int.Parse(payloadGroup["UserAccountControlSetting"]), "./cimv2/MDM_Restrictions/MDM_Restrictions.Key=%221%22/UserAccountControlStatus", ProfileBaseCommandProcessor.MetaDataTypeEnum.Integer));
                }

                if (payloadGroup.ContainsKey("allowRoamingData"))
                {
                    // Same parsing rule as SmartScreen; the removal path resets this node to true.
                    restrictionXml.Append(this.GetCmdNode(bool.Parse(payloadGroup["allowRoamingData"]), "./cimv2/MDM_Restrictions/MDM_Restrictions.Key=%221%22/DataRoamingEnabled", ProfileBaseCommandProcessor.MetaDataTypeEnum.Boolean));
                }
            }

            // Formatted separately from the Windows 10 section, so the install payload has two
            // formatted blocks after the first OS Get.
            return ProfileBaseCommandProcessor.FormatPayload(restrictionXml.ToString());
        }

        /// <summary>
        /// Gets a new CmdID for every node, so command IDs follow the order in which commands are
        /// built.
        /// </summary>
        private string GetCmdNode(object data, string locUri, ProfileBaseCommandProcessor.MetaDataTypeEnum type, bool isEncodingRequired = false)
        {
            string identifier = this.GetIdentifier();
            // The isEncodingRequired flag is passed straight to the serializer and defaults to
            // false for every call made here.
            return ProfileBaseCommandProcessor.ReplaceNodeSerializer(data, locUri, type, identifier, isEncodingRequired);
        }

        /// <summary>
        /// Joins the prefix and the provider's identifier with a dot, reading the provider's
        /// GetTransactionIdentifier once per call, the same way FetchWindowsDesktopOsInfo builds
        /// its CmdID.
        /// </summary>
        private string GetIdentifier()
        {
            return string.IsNullOrEmpty(this.commandPattern) ? this.transactionProvider.GetTransactionIdentifier : $"{this.commandPattern}.{this.transactionProvider.GetTransactionIdentifier}";
        }
    }
}
