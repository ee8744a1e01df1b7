/*
 * Builds SyncML command strings that configure the ./Vendor/MSFT/Firewall/MdmStore tree when the
 * profile is installed and reset it when the profile is removed. GenerateInstallPayload sends each
 * firewall payload dictionary through BuildXmlForFirewallSettings, which first writes a fixed set
 * of allow rules for a list of executables and then routes each setting by its key to the profile,
 * global or rule handlers. Rule JSON is deserialized into FirewallRule objects and expanded into
 * one command per property, with Delete commands for rules that were dropped since the previous
 * version. GenerateRemovePayload instead writes default profile values and a Delete for each
 * configured rule inside an Atomic block. Every command takes its CmdID from
 * GetTransactionIdentifier, which joins the commandPattern field to the provider's identifier, so
 * each public method sets that field before it builds anything.
 */
namespace LanvaRen.UEM.SyncML.Generator.Profiles.PayloadGenerators
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using LanvaRen.UEM.SyncML.Generator.Implementations;
    using LanvaRen.UEM.SyncML.Generator.Interfaces;
    using LanvaRen.UEM.SyncML.Generator.Profiles.Enum;
    using LanvaRen.UEM.SyncML.Generator.Profiles.Interface;
    using IPayloadGenerator = LanvaRen.UEM.SyncML.Generator.Profiles.Interface.IPayloadGenerator;
    using LanvaRen.UEM.SyncML.Generator.Profiles.Model;
    using LanvaRen.UEM.SyncML.Generator.Xsd;
    using Newtonsoft.Json;

    /// <summary>
    /// Payload Generator for the firewall profile
    /// </summary>
    public class FirewallPayloadGenerator : IPayloadGenerator, IRemovePayloadGenerator
    {
        /// <summary>
        /// Format template for removing one rule: {0} takes a CmdID and {1} takes a rule name that
        /// callers URL-escape first, because the name becomes a LocURI segment. It is used both
        /// when a rule disappears between versions and when the whole profile is removed.
        /// </summary>
        private const string DeleteNodeXml = "<Delete><CmdID>{0}</CmdID><Item><Target><LocURI>./Vendor/MSFT/Firewall/MdmStore/FirewallRules/{1}</LocURI></Target></Item></Delete>";
        /// <summary>
        /// Source of the identifier part of every CmdID; it is read only through
        /// GetTransactionIdentifier.
        /// </summary>
        private readonly ITransactionProvider transactionProvider;
        /// <summary>
        /// Prefix for CmdIDs. It is overwritten from ProfileContext.CommandPrefix at the start of
        /// each Generate call and read by every later GetTransactionIdentifier call, so it holds
        /// whichever prefix the last call on this instance set.
        /// </summary>
        private string commandPattern = string.Empty;

        /// <summary>
        /// Initializes a new instance of the <see cref="FirewallPayloadGenerator"/> class.
        /// </summary>
        public FirewallPayloadGenerator(ITransactionProvider transactionProvider = null)
        {
            // Null falls back to a new TransactionProvider; passing a provider lets the caller
            // control the identifiers placed in CmdIDs.
            this.transactionProvider = transactionProvider ?? new TransactionProvider();
        }

        /// <inheritdoc/>
        public bool IsRemovePayloadCacheable => true;

        /// <summary>
        /// Function to Generate Payload
        /// </summary>
        /// <param name="profileContextData">Profile DTO</param>
        /// <param name="deviceContext">Device data like model , os and other device attributes</param>
        /// <returns>Generates SyncML for Payload</returns>
        public string GenerateInstallPayload(ProfileContext profileContextData, DeviceContext deviceContext)
        {
            // Must be set before any command is built, because every CmdID below, including the
            // whitelist ones, is formed from it.
            this.commandPattern = profileContextData.CommandPrefix;
            // Devices whose model family enum value is below WindowsDesktop10 get an empty string,
            // and no whitelist commands are generated for them either.
            if (deviceContext.ModelFamily < ModelFamily.WindowsDesktop10)
            {
                ////firewall v2 profile is applicable only for windows 10
                return string.Empty;
            }

            var payloadXml = new StringBuilder();
            // Only dictionaries whose PayloadType is exactly the firewallv2 type are used, and the
            // indexer throws KeyNotFoundException for any dictionary that lacks a PayloadType key.
            // When nothing matches, the payload body is empty.
            var payloadSettings = profileContextData.ProfilePayloadSettings.ProfilePayload.Where(x => x["PayloadType"] == "com.lanvaren.winrt.firewallv2");
            // This is the first matching dictionary of the previously installed version, or null
            // when there is no previous version or no match. Its FirewallRules entry is later
            // compared with the new rules to find the rules to delete.
            var previousInstalledVersionSettings = profileContextData.PreviousVersionSettings?.ProfilePayload.FirstOrDefault(x => x["PayloadType"] == "com.lanvaren.winrt.firewallv2");

            // Each matching dictionary is processed in full, including its own copy of the
            // whitelist commands, and all output accumulates in the one builder.
            foreach (var payload in payloadSettings)
            {
                // When an empty dictionary is passed, no FirewallRules entry is found later, so no
                // Delete commands for old rules are produced.
                this.BuildXmlForFirewallSettings(payloadXml, payload, previousInstalledVersionSettings ?? new Dictionary<string, string>());
            }

            // The combined commands go to FormatPayload without a wrapper, whereas the remove
            // payload is wrapped in Atomic.
            return ProfileBaseCommandProcessor.FormatPayload(payloadXml.ToString());
        }

        /// <summary>
        /// Process Remove Payload
        /// </summary>
        /// <param name="profileContextData">Profile DTO</param>
        /// <param name="deviceContext">Device data like model , os and other device attributes</param>
        /// <returns>Generates Remove payload Synxml</returns>
        public string GenerateRemovePayload(ProfileContext profileContextData, DeviceContext deviceContext)
        {
            // Set first for the same reason as in GenerateInstallPayload: every CmdID in this
            // call, including the Atomic one, uses it.
            this.commandPattern = profileContextData.CommandPrefix;
            // A fresh dictionary is built on each call, so the Add below cannot collide with an
            // entry from an earlier call.
            var defaultDictionary = this.GetDefaultDictionary();
            // First throws InvalidOperationException when no firewallv2 payload exists, so removal
            // requires one. Only the first match is used, even if there are several.
            var payloadGroup = profileContextData.ProfilePayloadSettings.ProfilePayload.First(x => x["PayloadType"] == "com.lanvaren.winrt.firewallv2");

            if (payloadGroup.ContainsKey("Name"))
            {
                defaultDictionary.Add("Name", payloadGroup["Name"]);
            }

            StringBuilder payloadXml = new StringBuilder();

            // Defaults and rule deletions are written only when the numeric model family value
            // exceeds 39. Otherwise the result is an Atomic element that contains only its own
            // CmdID.
            if ((int)deviceContext.ModelFamily > 39)
            {
                // Default profile values are written before the Delete commands for configured
                // rules.
                this.AppendDefaultValuesForProfileRemove(payloadXml, defaultDictionary);
                this.AppendRules(payloadXml, payloadGroup);
            }

            // The Atomic CmdID is requested after all inner commands have taken theirs, so it is
            // the last identifier read in this call.
            var payload = $"<Atomic><CmdID>{this.GetTransactionIdentifier()}</CmdID>{payloadXml}</Atomic>";
            return ProfileBaseCommandProcessor.FormatPayload(payload);
        }

        #region Private Methods

        /// <summary>
        /// Builds the XML for the firewall profile settings
        /// </summary>
        /// <param name="xml">SyncMlBuilder instance</param>
        /// <param name="payloadGroup">profile payload collection</param>
        /// <param name="previousInstalledVersionSettings">previous installed version settings</param>
        private void BuildXmlForFirewallSettings(StringBuilder xml, Dictionary<string, string> payloadGroup, Dictionary<string, string> previousInstalledVersionSettings)
        {
            // The whitelist is written before any setting, so its commands take the first
            // identifiers of each dictionary's section.
            xml.Append(this.GenerateWhiteList());
            foreach (var setting in payloadGroup)
            {
                // PayloadType is metadata and -1 marks a setting left unset, so neither produces a
                // command.
                if (setting.Key == "PayloadType" || setting.Value == "-1")
                {
                    continue;
                }

                var key = setting.Key;
                // The profile prefixes are tested before Global. A key such as
                // DomainGlobalPortsAllowUserPrefMerge, which contains both, is therefore handled
                // as a Domain profile setting.
                if (key.Contains("Domain") || key.Contains("Private") || key.Contains("Public"))
                {
                    this.GetSyncMlForNonGlobalSettings(xml, setting);
                }
                else if (key.Contains("Global"))
                {
                    // As empty string sent for GlobalSaIdleTime seting , need to skip in this case
                    if (!string.Equals(key, "GlobalConfigureSaIdleTime"))
                    {
                        // The whole payloadGroup is passed so that GlobalSaIdleTime can look up
                        // its configure flag.
                        this.GetSyncMlForGlobalSettings(xml, setting, payloadGroup);
                    }
                }
                else
                {
                    // Any key that matches none of the branches above has its value deserialized
                    // as a JSON array of firewall rules.
                    this.GetSyncMlForFirewallRules(xml, setting, previousInstalledVersionSettings);
                }
            }
        }

        /// <summary>
        /// Gets Sync Ml for non global setting
        /// </summary>
        /// <param name="xml">SyncMLBuilder instance</param>
        /// <param name="setting">original payload setting</param>
        private void GetSyncMlForNonGlobalSettings(StringBuilder xml, KeyValuePair<string, string> setting)
        {
            var key = setting.Key;
            // Default inbound and outbound actions pass through unchanged as integers.
            // GetProfileLocUri strips the profile prefix, so PublicDefaultInboundAction goes to
            // .../PublicProfile/DefaultInboundAction.
            if (key.Contains("InboundAction") || key.Contains("OutboundAction"))
            {
                xml.Append(this.GetCmdNode(setting.Value, this.GetProfileLocUri(key), ProfileBaseCommandProcessor.MetaDataTypeEnum.Integer));
            }
            else
            {
                // Every other profile setting becomes a boolean, and only the exact string 1 gives
                // true; 0, blank or yes all give false.
                xml.Append(this.GetCmdNode(string.Equals(setting.Value, "1") ? "true" : "false", this.GetProfileLocUri(key), ProfileBaseCommandProcessor.MetaDataTypeEnum.Boolean));
            }
        }

        /// <summary>
        /// Gets Sync Ml for Global setting
        /// </summary>
        /// <param name="xml">SyncMlBuilder instance</param>
        /// <param name="setting">original payload setting</param>
        /// <param name="payloadGroup">profile payload collection</param>
        private void GetSyncMlForGlobalSettings(StringBuilder xml, KeyValuePair<string, string> setting, Dictionary<string, string> payloadGroup)
        {
            // Two global keys are booleans, GlobalSaIdleTime depends on its companion setting, and
            // every other Global key passes through as an integer. The LocURI drops the prefix, so
            // GlobalDisableStatefulFtp maps to .../MdmStore/Global/DisableStatefulFtp.
            var key = setting.Key;
            if (string.Equals(key, "GlobalDisableStatefulFtp") || string.Equals(key, "GlobalOpportunisticallyMatchAuthSetPerKM"))
            {
                // As with the profile booleans, only the exact string 1 gives true for these two
                // keys.
                xml.Append(this.GetCmdNode(string.Equals(setting.Value, "1") ? "true" : "false", this.GetProfileLocUri(key), ProfileBaseCommandProcessor.MetaDataTypeEnum.Boolean));
                return;
            }

            if (string.Equals(key, "GlobalSaIdleTime"))
            {
                // FirstOrDefault on a dictionary yields a default pair with a null Key when the
                // entry is absent. The Key check detects that case, so the idle time is sent only
                // when GlobalConfigureSaIdleTime is present and is not -1.
                var globalConfigureSaIdleTimeValue = payloadGroup.FirstOrDefault(x => x.Key == "GlobalConfigureSaIdleTime");
                if (globalConfigureSaIdleTimeValue.Key != null && globalConfigureSaIdleTimeValue.Value != "-1")
                {
                    xml.Append(this.GetCmdNode(setting.Value, this.GetProfileLocUri(key), ProfileBaseCommandProcessor.MetaDataTypeEnum.Integer));
                }
            }
            else
            {
                // Any other Global key is sent as its raw string with integer metadata.
                xml.Append(this.GetCmdNode(setting.Value, this.GetProfileLocUri(key), ProfileBaseCommandProcessor.MetaDataTypeEnum.Integer));
            }
        }

        /// <summary>
        /// Gets SyncMl for Firewall rules
        /// </summary>
        /// <param name="xml">SyncMLBuilder instance</param>
        /// <param name="setting">original payload setting</param>
        /// <param name="previousInstalledVersionSettings">previous installed version setting</param>
        private void GetSyncMlForFirewallRules(StringBuilder xml, KeyValuePair<string, string> setting, Dictionary<string, string> previousInstalledVersionSettings)
        {
            // A blank rules value returns before the previous version is examined, so no Delete
            // commands for old rules are written in that case either.
            if (string.IsNullOrWhiteSpace(setting.Value))
            {
                return;
            }

            // The new rules are deserialized first so that the old-rule comparison below can match
            // names against them.
            var rules = JsonConvert.DeserializeObject<List<FirewallRule>>(setting.Value);

            if (previousInstalledVersionSettings != null)
            {
                var previousInstalledFirewallRuleSettings = previousInstalledVersionSettings.FirstOrDefault(x => x.Key == "FirewallRules");
                // A null Key means the previous version had no FirewallRules entry, and then only
                // the current rules are written.
                if (previousInstalledFirewallRuleSettings.Key != null)
                {
                    // A previous FirewallRules value that is empty or whitespace deserializes to
                    // null, and is then treated as an empty list.
                    var oldRules = JsonConvert.DeserializeObject<List<FirewallRule>>(previousInstalledVersionSettings.FirstOrDefault(x => x.Key == "FirewallRules").Value) ?? new List<FirewallRule>();
                    // Delete commands for rules that have gone are written before the commands for
                    // the current rules.
                    this.GetSyncMlForOldRules(xml, oldRules, rules);
                }
            }

            // The current rules are always written once the value is non-blank, whether or not a
            // previous version exists.
            this.GetSyncMlForCurrentRules(xml, rules);
        }

        /// <summary>
        /// Gets SyncMl for old rules
        /// </summary>
        /// <param name="xml">SyncMLBuilder instance</param>
        /// <param name="oldRules">old rules</param>
        /// <param name="rules">rules</param>
        private void GetSyncMlForOldRules(StringBuilder xml, List<FirewallRule> oldRules, List<FirewallRule> rules)
        {
            // For each previous rule whose name has no exact, case-sensitive match among the new
            // rules, a Delete is written; when the new list is empty, every old rule is deleted.
            // Example: old rules A and B with the new rule B produce one Delete for A. The escaped
            // name is written back into oldRule.Name, which only changes this locally deserialized
            // list.
            foreach (var oldRule in oldRules)
            {
                if (rules.Any())
                {
                    if (rules.FirstOrDefault(x => x.Name == oldRule.Name) == null)
                    {
                        // Escaping happens after the comparison, so names are matched in raw form;
                        // a name containing a space appears as %20 in the LocURI.
                        oldRule.Name = Uri.EscapeDataString(oldRule.Name);
                        var data = string.Format(DeleteNodeXml, this.GetTransactionIdentifier(), oldRule.Name);
                        xml.Append(data);
                    }
                }
                else
                {
                    oldRule.Name = Uri.EscapeDataString(oldRule.Name);
                    var data = string.Format(DeleteNodeXml, this.GetTransactionIdentifier(), oldRule.Name);
                    xml.Append(data);
                }
            }
        }

        /// <summary>
        /// Gets SyncMl for current rules
        /// </summary>
        /// <param name="xml">SyncMlBuilder instance</param>
        /// <param name="rules">rules</param>
        private void GetSyncMlForCurrentRules(StringBuilder xml, List<FirewallRule> rules)
        {
            // For each rule, the Name command is written first, followed by app, protocol, port
            // ranges, address ranges, profiles and the remaining properties. Each command takes
            // its own CmdID, and every LocURI uses the URL-escaped name.
            foreach (var rule in rules)
            {
                // Clone on a string returns the same instance as an object, so the Name data stays
                // raw and only the LocURI segment is escaped. A rule named Web Rule yields LocURI
                // .../FirewallRules/Web%20Rule/Name with the data Web Rule.
                var name = rule.Name.Clone();
                xml.Append(this.GetCmdNode(name, this.GetRuleLocUri("Name", Uri.EscapeDataString(rule.Name)), ProfileBaseCommandProcessor.MetaDataTypeEnum.String));
                this.GetSyncMlForRuleApp(xml, rule);
                this.GetSyncMlForRuleProtocol(xml, rule);
                this.GetSyncMlForLocalPortRanges(xml, rule);
                this.GetSyncMlForRemotePortRanges(xml, rule);
                this.GetSyncMlForLocalAddressRanges(xml, rule);
                this.GetSyncMlForRemoteAddressRanges(xml, rule);
                this.GetSyncMlForRuleProfiles(xml, rule);
                this.GetSyncMlForOtherProperties(xml, rule);
            }
        }

        /// <summary>
        /// Gets SyncMl for rule application
        /// </summary>
        /// <param name="xml">SyncMlBuilder instance</param>
        /// <param name="rule">Rule individual property</param>
        private void GetSyncMlForRuleApp(StringBuilder xml, FirewallRule rule)
        {
            if (!string.IsNullOrWhiteSpace(rule.App))
            {
                // AppType becomes the last LocURI segment; AppType FilePath gives
                // .../FirewallRules/{name}/App/FilePath, the same path shape the whitelist uses. A
                // blank App writes nothing, whatever AppType holds.
                xml.Append(this.GetCmdNode(rule.App, this.GetRuleLocUri("App", Uri.EscapeDataString(rule.Name), rule.AppType), ProfileBaseCommandProcessor.MetaDataTypeEnum.String));
            }
        }

        /// <summary>
        /// Gets SyncMl for rule protocol
        /// </summary>
        /// <param name="xml">SyncMlBuilder instance</param>
        /// <param name="rule">Rule individual property</param>
        private void GetSyncMlForRuleProtocol(StringBuilder xml, FirewallRule rule)
        {
            if (!string.IsNullOrWhiteSpace(rule.Protocol))
            {
                // When Protocol is 9000, the rule's Custom value is sent as the protocol number
                // instead of 9000.
                if (rule.Protocol == "9000")
                {
                    xml.Append(this.GetCmdNode(rule.Custom, this.GetRuleLocUri("Protocol", Uri.EscapeDataString(rule.Name)), ProfileBaseCommandProcessor.MetaDataTypeEnum.Integer));
                }
                else
                {
                    xml.Append(this.GetCmdNode(rule.Protocol, this.GetRuleLocUri("Protocol", Uri.EscapeDataString(rule.Name)), ProfileBaseCommandProcessor.MetaDataTypeEnum.Integer));
                }
            }
        }

        /// <summary>
        /// Gets SyncMl for rule local port ranges
        /// </summary>
        /// <param name="xml">SyncMlBuilder instance</param>
        /// <param name="rule">Rule individual property</param>
        private void GetSyncMlForLocalPortRanges(StringBuilder xml, FirewallRule rule)
        {
            // Written only when Protocol is non-blank, IsPortRangeApplicable accepts the rule and
            // the value contains no asterisk. A value with * anywhere, such as * or 80,*, is not
            // written at all. Protocol must be non-blank before IsPortRangeApplicable parses it.
            if (!string.IsNullOrWhiteSpace(rule.LocalPortRanges) && !string.IsNullOrWhiteSpace(rule.Protocol) && this.IsPortRangeApplicable(rule) && !rule.LocalPortRanges.Contains("*"))
            {
                xml.Append(this.GetCmdNode(rule.LocalPortRanges, this.GetRuleLocUri("LocalPortRanges", Uri.EscapeDataString(rule.Name)), ProfileBaseCommandProcessor.MetaDataTypeEnum.String));
            }
        }

        /// <summary>
        /// Gets SyncMl for rule remote port ranges
        /// </summary>
        /// <param name="xml">SyncMlBuilder instance</param>
        /// <param name="rule">Rule individual property</param>
        private void GetSyncMlForRemotePortRanges(StringBuilder xml, FirewallRule rule)
        {
            // The same conditions as for the local port range apply: the protocol is checked and
            // parsed, and any value containing * is omitted.
            if (!string.IsNullOrWhiteSpace(rule.RemotePortRanges) && !string.IsNullOrWhiteSpace(rule.Protocol) && this.IsPortRangeApplicable(rule) && !rule.RemotePortRanges.Contains("*"))
            {
                xml.Append(this.GetCmdNode(rule.RemotePortRanges, this.GetRuleLocUri("RemotePortRanges", Uri.EscapeDataString(rule.Name)), ProfileBaseCommandProcessor.MetaDataTypeEnum.String));
            }
        }

        /// <summary>
        /// Gets SyncMl for rule local address ranges
        /// </summary>
        /// <param name="xml">SyncMlBuilder instance</param>
        /// <param name="rule">Rule individual property</param>
        private void GetSyncMlForLocalAddressRanges(StringBuilder xml, FirewallRule rule)
        {
            // Address ranges do not depend on the protocol; only blank values and values
            // containing * are skipped.
            if (!string.IsNullOrWhiteSpace(rule.LocalAddressRanges) && !rule.LocalAddressRanges.Contains("*"))
            {
                xml.Append(this.GetCmdNode(rule.LocalAddressRanges, this.GetRuleLocUri("LocalAddressRanges", Uri.EscapeDataString(rule.Name)), ProfileBaseCommandProcessor.MetaDataTypeEnum.String));
            }
        }

        /// <summary>
        /// Gets SyncMl for rule remote address ranges
        /// </summary>
        /// <param name="xml">SyncMlBuilder instance</param>
        /// <param name="rule">Rule individual property</param>
        private void GetSyncMlForRemoteAddressRanges(StringBuilder xml, FirewallRule rule)
        {
            if (!string.IsNullOrWhiteSpace(rule.RemoteAddressRanges) && !rule.RemoteAddressRanges.Contains("*"))
            {
                xml.Append(this.GetCmdNode(rule.RemoteAddressRanges, this.GetRuleLocUri("RemoteAddressRanges", Uri.EscapeDataString(rule.Name)), ProfileBaseCommandProcessor.MetaDataTypeEnum.String));
            }
        }

        /// <summary>
        /// Gets SyncMl for other properties which are not processed in any other methods
        /// </summary>
        /// <param name="xml">SyncMlBuilder instance</param>
        /// <param name="rule">Rule individual property</param>
        private void GetSyncMlForOtherProperties(StringBuilder xml, FirewallRule rule)
        {
            if (!string.IsNullOrWhiteSpace(rule.Direction))
            {
                xml.Append(this.GetCmdNode(rule.Direction, this.GetRuleLocUri("Direction", Uri.EscapeDataString(rule.Name)), ProfileBaseCommandProcessor.MetaDataTypeEnum.String));
            }

            if (!string.IsNullOrWhiteSpace(rule.InterfaceTypes))
            {
                // Exactly four comma-separated entries are sent as All. Split also counts empty
                // entries, so a,b,,c counts as four, while three entries such as a,b,c are sent
                // unchanged.
                var interfaceValue = rule.InterfaceTypes.Split(',').ToList().Count == 4 ? "All" : rule.InterfaceTypes;
                xml.Append(this.GetCmdNode(interfaceValue, this.GetRuleLocUri("InterfaceTypes", Uri.EscapeDataString(rule.Name)), ProfileBaseCommandProcessor.MetaDataTypeEnum.String));
            }

            if (!string.IsNullOrWhiteSpace(rule.EdgeTraversal) && rule.EdgeTraversal != "-1")
            {
                // bool.Parse accepts only true or false, ignoring case and surrounding whitespace,
                // and throws FormatException for values such as 1. The parsed bool is what
                // GetCmdNode casts for EdgeTraversal, and false is sent as Add.
                xml.Append(this.GetCmdNode(bool.Parse(rule.EdgeTraversal), this.GetRuleLocUri("EdgeTraversal", Uri.EscapeDataString(rule.Name)), ProfileBaseCommandProcessor.MetaDataTypeEnum.Boolean));
            }

            if (!string.IsNullOrWhiteSpace(rule.DefaultAction) && rule.DefaultAction != "-1")
            {
                // GetRuleLocUri maps DefaultAction to the Action/Type node, not to a node named
                // DefaultAction; -1 means unset and is skipped by the check above.
                xml.Append(this.GetCmdNode(rule.DefaultAction, this.GetRuleLocUri("DefaultAction", Uri.EscapeDataString(rule.Name)), ProfileBaseCommandProcessor.MetaDataTypeEnum.Integer));
            }

            if (!string.IsNullOrWhiteSpace(rule.AuthorizedLocalUsers))
            {
                // The rule's AuthorizedLocalUsers value is written to the LocalUserAuthorizedList
                // node.
                xml.Append(this.GetCmdNode(rule.AuthorizedLocalUsers, this.GetRuleLocUri("LocalUserAuthorizedList", Uri.EscapeDataString(rule.Name)), ProfileBaseCommandProcessor.MetaDataTypeEnum.String));
            }
        }

        /// <summary>
        /// Checks whether Port Range can be applied for a particular rule
        /// </summary>
        /// <param name="rule">rule object</param>
        /// <returns>returns whether port range can be applied or not</returns>
        private bool IsPortRangeApplicable(FirewallRule rule)
        {
            // Port ranges apply when Protocol parses to 6 or 17, or when Protocol is 9000 and
            // Custom parses to 6 or 17. Protocol must be numeric or int.Parse throws
            // FormatException, and Custom is parsed only when Protocol is 9000. Protocol 9000 with
            // Custom 17 returns true; Protocol 1 returns false.
            return int.Parse(rule.Protocol) == 6 || int.Parse(rule.Protocol) == 17 || (rule.Protocol == "9000" && (int.Parse(rule.Custom) == 6 || int.Parse(rule.Custom) == 17));
        }

        /// <summary>
        /// Gets SyncMl for rule profiles
        /// </summary>
        /// <param name="xml">SyncMlBuilder instance</param>
        /// <param name="rule">Rule individual property</param>
        private void GetSyncMlForRuleProfiles(StringBuilder xml, FirewallRule rule)
        {
            if (!string.IsNullOrWhiteSpace(rule.Profiles))
            {
                // Comma-separated profile numbers are combined with bitwise OR into one integer:
                // 1,2,4 gives 7 and 2,2 gives 2. Every entry must parse as an integer, so a
                // trailing comma leaves an empty entry and int.Parse throws.
                var profiles = rule.Profiles.Split(',');
                var profile = 0;
                foreach (var val in profiles)
                {
                    profile = int.Parse(val) | profile;
                }

                xml.Append(this.GetCmdNode(profile, this.GetRuleLocUri("Profiles", Uri.EscapeDataString(rule.Name)), ProfileBaseCommandProcessor.MetaDataTypeEnum.Integer));
            }
        }

        /// <summary>
        /// Generates White List for the install payloads
        /// </summary>
        /// <returns>whitelist xml</returns>
        private string GenerateWhiteList()
        {
            // Placeholders are replaced in the order @Action, @LocURI, @Data, @Type, @CmdID,
            // @Format. A Data value containing @Type, @CmdID or @Format would itself be rewritten
            // by the later replacements; the current paths contain none of these.
            var commandTemplate = "<@Action><CmdID>@CmdID</CmdID><Item><Target><LocURI>@LocURI</LocURI></Target><Meta><Format xmlns=\"syncml:metinf\">@Format</Format><Type>@Type</Type></Meta><Data>@Data</Data></Item></@Action>";
            StringBuilder whiteListData = new StringBuilder();
            List<WhiteListSetting> whiteListSettings = new List<WhiteListSetting>();

            // Seven applications with fourteen entries each give 98 commands. Each entry takes its
            // CmdID when GenerateAppWhiteListing builds it, in list order.
            whiteListSettings.AddRange(this.GenerateAppWhiteListing("WhiteListValneRia", "%ProgramFiles(x86)%\\LanvaRen\\AgentUI\\AW.ProtectionAgent.PowershellExecutor.exe"));
            whiteListSettings.AddRange(this.GenerateAppWhiteListing("JalsaTro", "%ProgramFiles(x86)%\\LanvaRen\\AgentUI\\JalsaTro.exe"));
            whiteListSettings.AddRange(this.GenerateAppWhiteListing("AwTunnelAgent", "%ProgramFiles(x86)%\\LanvaRen\\AgentUI\\TunnelAgentDesktop.exe"));
            whiteListSettings.AddRange(this.GenerateAppWhiteListing("AwTAService", "%ProgramFiles(x86)%\\LanvaRen\\AgentUI\\TAService.exe"));
            whiteListSettings.AddRange(this.GenerateAppWhiteListing("omadmclient", "C:\\Windows\\System32\\omadmclient.exe"));
            whiteListSettings.AddRange(this.GenerateAppWhiteListing("AWProcessCommands", "%ProgramFiles(x86)%\\LanvaRen\\AgentUI\\AWProcessCommands.exe"));
            whiteListSettings.AddRange(this.GenerateAppWhiteListing("AwTaskScheduler", "%ProgramFiles(x86)%\\LanvaRen\\AgentUI\\TaskScheduler.exe"));

            foreach (var white in whiteListSettings)
            {
                // The whitelist bypasses GetCmdNode and the ProfileBaseCommandProcessor
                // serializers, so its XML is built straight from the template and the entry values
                // with no further encoding.
                whiteListData.Append(commandTemplate.Replace("@Action", white.Action).Replace("@LocURI", white.LocURI).Replace("@Data", white.Data).Replace("@Type", white.Type).Replace("@CmdID", white.CmdID).Replace("@Format", white.Format));
            }

            return whiteListData.ToString();
        }

        /// <summary>
        /// Generates App White Listing for install payload
        /// </summary>
        /// <param name="applicationName">application name</param>
        /// <param name="path">path</param>
        /// <returns>returns White List Setting</returns>
        private List<WhiteListSetting> GenerateAppWhiteListing(string applicationName, string path)
        {
            // For one application this returns fourteen entries: seven for a rule named
            // applicationName plus IN and seven for applicationName plus OUT. Each set covers file
            // path, enabled, direction, action type 1, name, interface types and edge traversal.
            // EdgeTraversal false uses Add and the others use Replace. Example: X yields nodes
            // under .../FirewallRules/XIN/ and .../FirewallRules/XOUT/.
            return new List<WhiteListSetting>
            {
                new WhiteListSetting() { Action = "Replace", LocURI = "./Vendor/MSFT/Firewall/MdmStore/FirewallRules/" + applicationName + "IN/App/FilePath", Data = path, Type = "text/plain", CmdID = this.GetTransactionIdentifier(), Format = "chr" },
                new WhiteListSetting() { Action = "Replace", LocURI = "./Vendor/MSFT/Firewall/MdmStore/FirewallRules/" + applicationName + "IN/Enabled", Data = "true", Type = "text/plain", CmdID = this.GetTransactionIdentifier(), Format = "bool" },
                new WhiteListSetting() { Action = "Replace", LocURI = "./Vendor/MSFT/Firewall/MdmStore/FirewallRules/" + applicationName + "IN/Direction", Data = "IN", Type = "text/plain", CmdID = this.GetTransactionIdentifier(), Format = "chr" },
                new WhiteListSetting() { Action = "Replace", LocURI = "./Vendor/MSFT/Firewall/MdmStore/FirewallRules/" + applicationName + "IN/Action/Type", Data = "1", Type = "text/plain", CmdID = this.GetTransactionIdentifier(), Format = "int" },
                new WhiteListSetting() { Action = "Replace", LocURI = "./Vendor/MSFT/Firewall/MdmStore/FirewallRules/" + applicationName + "IN/Name", Data = applicationName + "IN", Type = "text/plain", CmdID = this.GetTransactionIdentifier(), Format = "chr" },
                new WhiteListSetting() { Action = "Replace", LocURI = "./Vendor/MSFT/Firewall/MdmStore/FirewallRules/" + applicationName + "IN/InterfaceTypes", Data = "RemoteAccess,Wireless,Lan", Type = "text/plain", CmdID = this.GetTransactionIdentifier(), Format = "chr" },
                new WhiteListSetting() { Action = "Add", LocURI = "./Vendor/MSFT/Firewall/MdmStore/FirewallRules/" + applicationName + "IN/EdgeTraversal", Data = "false", Type = "text/plain", CmdID = this.GetTransactionIdentifier(), Format = "bool" },
                new WhiteListSetting() { Action = "Replace", LocURI = "./Vendor/MSFT/Firewall/MdmStore/FirewallRules/" + applicationName + "OUT/App/FilePath", Data = path, Type = "text/plain", CmdID = this.GetTransactionIdentifier(), Format = "chr" },
                new WhiteListSetting() { Action = "Replace", LocURI = "./Vendor/MSFT/Firewall/MdmStore/FirewallRules/" + applicationName + "OUT/Enabled", Data = "true", Type = "text/plain", CmdID = this.GetTransactionIdentifier(), Format = "bool" },
                new WhiteListSetting() { Action = "Replace", LocURI = "./Vendor/MSFT/Firewall/MdmStore/FirewallRules/" + applicationName + "OUT/Direction", Data = "OUT", Type = "text/plain", CmdID = this.GetTransactionIdentifier(), Format = "chr" },
                new WhiteListSetting() { Action = "Replace", LocURI = "./Vendor/MSFT/Firewall/MdmStore/FirewallRules/" + applicationName + "OUT/Action/Type", Data = "1", Type = "text/plain", CmdID = this.GetTransactionIdentifier(), Format = "int" },
                new WhiteListSetting() { Action = "Replace", LocURI = "./Vendor/MSFT/Firewall/MdmStore/FirewallRules/" + applicationName + "OUT/Name", Data = applicationName + "OUT", Type = "text/plain", CmdID = this.GetTransactionIdentifier(), Format = "chr" },
                new WhiteListSetting() { Action = "Replace", LocURI = "./Vendor/MSFT/Firewall/MdmStore/FirewallRules/" + applicationName + "OUT/InterfaceTypes", Data = "RemoteAccess,Wireless,Lan", Type = "text/plain", CmdID = this.GetTransactionIdentifier(), Format = "chr" },
                new WhiteListSetting() { Action = "Add", LocURI = "./Vendor/MSFT/Firewall/MdmStore/FirewallRules/" + applicationName + "OUT/EdgeTraversal", Data = "false", Type = "text/plain", CmdID = this.GetTransactionIdentifier(), Format = "bool" }
            };
        }

        /// <summary>
        /// Gets location URI for particular property name
        /// </summary>
        /// <param name="key">original key to get location of firewall profile</param>
        /// <returns>returns required location to be added in SyncMl</returns>
        private string GetProfileLocUri(string key)
        {
            // Maps a prefixed key to its profile node by removing the prefix, so
            // DomainEnableFirewall gives .../MdmStore/DomainProfile/EnableFirewall. Replace
            // removes every occurrence of the prefix, not just the leading one. A key that starts
            // with none of the four prefixes, even if it contains one elsewhere, yields an empty
            // string.
            var locationUri = string.Empty;
            if (key.StartsWith("Domain"))
            {
                locationUri = "./Vendor/MSFT/Firewall/MdmStore/DomainProfile/" + key.Replace("Domain", string.Empty);
            }
            else if (key.StartsWith("Private"))
            {
                locationUri = "./Vendor/MSFT/Firewall/MdmStore/PrivateProfile/" + key.Replace("Private", string.Empty);
            }
            else if (key.StartsWith("Public"))
            {
                locationUri = "./Vendor/MSFT/Firewall/MdmStore/PublicProfile/" + key.Replace("Public", string.Empty);
            }
            else if (key.StartsWith("Global"))
            {
                locationUri = "./Vendor/MSFT/Firewall/MdmStore/Global/" + key.Replace("Global", string.Empty);
            }

            return locationUri;
        }

        /// <summary>
        /// Gets Location Uri for rule associated properties
        /// </summary>
        /// <param name="propertyName">rule property name</param>
        /// <param name="ruleName">rule name</param>
        /// <param name="appType">application type</param>
        /// <returns>returns location path</returns>
        private string GetRuleLocUri(string propertyName, string ruleName, string appType = "")
        {
            // ruleName is inserted verbatim, so callers pass it already URL-escaped. Example:
            // DefaultAction with My%20Rule gives .../FirewallRules/My%20Rule/Action/Type.
            string locationUri;
            switch (propertyName)
            {
                case "App":
                    locationUri = "./Vendor/MSFT/Firewall/MdmStore/FirewallRules/FirewallRuleName/App/" + appType;
                    break;
                case "DefaultAction":
                    locationUri = "./Vendor/MSFT/Firewall/MdmStore/FirewallRules/FirewallRuleName/Action/Type";
                    break;
                default:
                    locationUri = "./Vendor/MSFT/Firewall/MdmStore/FirewallRules/FirewallRuleName/" + propertyName;
                    break;
            }

            // The FirewallRuleName token is replaced everywhere in the built string, so it would
            // also be substituted inside propertyName or appType if either contained it.
            locationUri = locationUri.Replace("FirewallRuleName", ruleName);
            return locationUri;
        }

        /// <summary>
        /// Gets CmdNode for XML generation
        /// </summary>
        /// <param name="data">data for corresponding name</param>
        /// <param name="locUri">location to be added in xml</param>
        /// <param name="type">Data type</param>
        /// <param name="isEncodingRequired">Indicates whether special character encoding needs to be tuned off or not</param>
        /// <returns>Returns CmdNode</returns>
        private string GetCmdNode(object data, string locUri, ProfileBaseCommandProcessor.MetaDataTypeEnum type, bool isEncodingRequired = false)
        {
            // The identifier is read before the serializer is chosen, so each call reads exactly
            // one, whether it produces Add or Replace.
            var transactionId = this.GetTransactionIdentifier();

            // Any node whose path ends in "/EdgeTraversal" must get a bool as data, because the
            // cast here throws for anything else. The rule builder passes bool.Parse output and
            // the whitelist builds its own EdgeTraversal nodes directly, so both fit. A false
            // value is sent as Add instead of Replace.
            if (locUri.EndsWith("/EdgeTraversal") && !(bool)data)
            {
                return ProfileBaseCommandProcessor.AddNodeSerializer(data, locUri, type, isEncodingRequired, transactionId);
            }

            // isEncodingRequired is passed through unchanged; no caller in this class sets it, so
            // it is false on every call here.
            return ProfileBaseCommandProcessor.ReplaceNodeSerializer(data, locUri, type, isEncodingRequired, transactionId);
        }

        /// <summary>
        /// Gets the transaction id for firewall payload
        /// </summary>
        /// <returns>transaction id</returns>
        private string GetTransactionIdentifier()
        {
            // With a prefix, the CmdID is the prefix, a dot and the identifier, so prefix 5 and
            // identifier 12 give 5.12. An empty or null prefix gives the identifier alone.
            if (!string.IsNullOrEmpty(this.commandPattern))
            {
                return $"{this.commandPattern}.{this.transactionProvider.GetTransactionIdentifier}";
            }

            return this.transactionProvider.GetTransactionIdentifier;
        }

        /// <summary>
        /// Returns the defualt fire wall dictionary
        /// </summary>
        /// <returns>returns the dfeault dictionary</returns>
        private Dictionary<string, string> GetDefaultDictionary()
        {
            // Returns 33 entries: the same eleven settings for each of the Domain, Private and
            // Public profiles. The action entries hold true or false here, and
            // AppendDefaultValuesForProfileRemove turns them into integers.
            return new Dictionary<string, string>
            {
                { "DomainEnableFirewall", "true" },
                { "DomainDefaultOutboundAction", "true" },
                { "DomainDefaultInboundAction", "false" },
                { "DomainDisableUnicastResponsesToMulticastBroadcast", "false" },
                { "DomainDisableInboundNotifications", "false" },
                { "DomainDisableStealthMode", "false" },
                { "DomainDisableStealthModeIpsecSecuredPacketExemption", "true" },
                { "DomainAllowLocalPolicyMerge", "true" },
                { "DomainAllowLocalIpsecPolicyMerge", "true" },
                { "DomainGlobalPortsAllowUserPrefMerge", "true" },
                { "DomainAuthAppsAllowUserPrefMerge", "true" },

                { "PrivateEnableFirewall", "true" },
                { "PrivateDefaultOutboundAction", "true" },
                { "PrivateDefaultInboundAction", "false" },
                { "PrivateDisableUnicastResponsesToMulticastBroadcast", "false" },
                { "PrivateDisableInboundNotifications", "false" },
                { "PrivateDisableStealthMode", "false" },
                { "PrivateDisableStealthModeIpsecSecuredPacketExemption", "true" },
                { "PrivateAllowLocalPolicyMerge", "true" },
                { "PrivateAllowLocalIpsecPolicyMerge", "true" },
                { "PrivateGlobalPortsAllowUserPrefMerge", "true" },
                { "PrivateAuthAppsAllowUserPrefMerge", "true" },

                { "PublicEnableFirewall", "true" },
                { "PublicDefaultOutboundAction", "true" },
                { "PublicDefaultInboundAction", "false" },
                { "PublicDisableUnicastResponsesToMulticastBroadcast", "false" },
                { "PublicDisableInboundNotifications", "false" },
                { "PublicDisableStealthMode", "false" },
                { "PublicDisableStealthModeIpsecSecuredPacketExemption", "true" },
                { "PublicAllowLocalPolicyMerge", "true" },
                { "PublicAllowLocalIpsecPolicyMerge", "true" },
                { "PublicGlobalPortsAllowUserPrefMerge", "true" },
                { "PublicAuthAppsAllowUserPrefMerge", "true" }
            };
        }

        /// <summary>
        /// Appends Default values in payload when the profile is removed
        /// </summary>
        /// <param name="payloadXml">payload xml</param>
        /// <param name="defaultDictionary">defualt values dictionary</param>
        private void AppendDefaultValuesForProfileRemove(StringBuilder payloadXml, Dictionary<string, string> defaultDictionary)
        {
            foreach (var setting in defaultDictionary)
            {
                // Only keys that contain a profile prefix produce commands; all other keys are
                // skipped.
                if (setting.Key.Contains("Domain") || setting.Key.Contains("Private") || setting.Key.Contains("Public"))
                {
                    if (setting.Key.Contains("InboundAction") || setting.Key.Contains("OutboundAction"))
                    {
                        // Action entries map true to 0 and anything else to 1, compared after
                        // lowercasing. So DefaultOutboundAction true sends 0 and
                        // DefaultInboundAction false sends 1.
                        payloadXml.Append(this.GetCmdNode(setting.Value.ToLower() == "true" ? "0" : "1", this.GetProfileLocUri(setting.Key), ProfileBaseCommandProcessor.MetaDataTypeEnum.Integer));
                    }
                    else
                    {
                        // The remaining entries are sent lowercased with boolean metadata.
                        payloadXml.Append(this.GetCmdNode(setting.Value.ToLower(), this.GetProfileLocUri(setting.Key), ProfileBaseCommandProcessor.MetaDataTypeEnum.Boolean));
                    }
                }
            }
        }

        /// <summary>
        /// Append rules for remove payload
        /// </summary>
        /// <param name="payloadXml">payload xml</param>
        /// <param name="payloadGroup">payload group data</param>
        private void AppendRules(StringBuilder payloadXml, Dictionary<string, string> payloadGroup)
        {
            // Rules are read from the current payload, and a missing or blank FirewallRules value
            // writes no Delete commands.
            if (payloadGroup.ContainsKey("FirewallRules") && !string.IsNullOrWhiteSpace(payloadGroup["FirewallRules"]))
            {
                var rules = JsonConvert.DeserializeObject<List<FirewallRule>>(payloadGroup["FirewallRules"]);
                foreach (var rule in rules)
                {
                    // Each rule name is URL-escaped before it becomes the LocURI segment, as in
                    // GetSyncMlForOldRules.
                    rule.Name = Uri.EscapeDataString(rule.Name);
                    var data = string.Format(DeleteNodeXml, this.GetTransactionIdentifier(), rule.Name);
                    payloadXml.Append(data);
                }
            }
        }
        #endregion
    }
}
