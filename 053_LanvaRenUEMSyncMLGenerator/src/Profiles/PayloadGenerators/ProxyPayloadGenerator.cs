/*
 * Builds SyncML commands that set or clear the NetworkProxy settings on Windows devices. The
 * install path picks the profile's proxy payload groups and turns each group's keys into Replace
 * nodes. The remove path always deletes a fixed set of proxy URIs inside one Sequence. Both paths
 * first store the profile's CommandPrefix in commandPattern. GetCmdNode and GetIdentifier read
 * that field to build each command ID, so it must be set before any node is written.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using LanvaRen.UEM.SyncML.Generator.Profiles.Helper;
using LanvaRen.UEM.SyncML.Generator.Profiles.Interface;
using IPayloadGenerator = LanvaRen.UEM.SyncML.Generator.Profiles.Interface.IPayloadGenerator;
using LanvaRen.UEM.SyncML.Generator.Xsd;
using LanvaRen.UEM.SyncML.Generator.Profiles.Model;
using LanvaRen.UEM.SyncML.Generator.Profiles.Validators;
using LanvaRen.UEM.SyncML.Generator.Interfaces;
using LanvaRen.UEM.SyncML.Generator.Implementations;

namespace LanvaRen.UEM.SyncML.Generator.Profiles.PayloadGenerators
{
    public class ProxyPayloadGenerator : IPayloadGenerator, IRemovePayloadGenerator
    {
        /// <summary>
        /// Keys that belong to the manual proxy server; BuildXmlForProxySettings drops all of them
        /// when UseProxyServer is not "true".
        /// </summary>
        private static readonly IReadOnlyList<string> ProxyKeys = new List<string>{ "ProxyAddress", "Exceptions", "UseProxyForLocalAddresses", "UseProxyForLocal"};

        /// <summary>Transaction Provider.</summary>
        private readonly ITransactionProvider transactionProvider;

        /// <summary>
        /// Holds the command prefix of the generate call in progress. It is overwritten at the
        /// start of each call and read when every node is built.
        /// </summary>
        private string commandPattern = string.Empty;

        /// <summary>Initializes the ProxyPayloadGenerator instance with the provided transaction provider.</summary>
        /// <param name="transactionProvider">Transaction details.</param>
        public ProxyPayloadGenerator(ITransactionProvider transactionProvider = null)
        {
            // A null argument falls back to a new TransactionProvider, so callers can omit it.
            this.transactionProvider = transactionProvider ?? new TransactionProvider();
        }

        /// <summary>
        /// Returns true. The remove payload always targets the same URIs and reads no keys from the
        /// profile's payload groups.
        /// </summary>
        public bool IsRemovePayloadCacheable => true;

        public string GenerateInstallPayload(ProfileContext profileContextData, DeviceContext deviceContext)
        {
            // The prefix is stored before the model check, so it is updated even when the method
            // returns an empty payload.
            commandPattern = profileContextData.CommandPrefix;

            // Models below Windows81 get an empty payload instead of proxy commands.
            if (deviceContext.ModelFamily < DeviceFamily.Windows81)
            {
                return string.Empty;
            }

            var xml = new StringBuilder();

            // Each group is a dictionary, so a group with no PayloadType key makes the indexer
            // throw rather than being skipped.
            var payloadGroups = profileContextData.ProfilePayloadSettings.ProfilePayload.Where(x => x["PayloadType"] == "com.lanvaren.winrt.proxy");

            foreach (var payloadGroup in payloadGroups)
            {
                // The comparison ignores case, so "True" counts as true. A missing key counts as
                // false.
                var useSetupScript = payloadGroup.ContainsKey("UseSetupScript") && payloadGroup["UseSetupScript"].ToLower() == "true";
                var useProxyServer = payloadGroup.ContainsKey("UseProxyServer") && payloadGroup["UseProxyServer"].ToLower() == "true";
                // ProxySettingsPerUser is set to 0 ahead of each group's settings, so with two
                // proxy groups this node appears twice.
                xml.Append(GetCmdNode(0, "./Vendor/MSFT/NetworkProxy/ProxySettingsPerUser", ProfileBaseCommandProcessor.MetaDataTypeEnum.Integer));
                BuildXmlForProxySettings(xml, payloadGroup, useSetupScript, useProxyServer);
            }
            
            return ProfileBaseCommandProcessor.FormatPayload(xml.ToString());
        }

        public string GenerateRemovePayload(ProfileContext profileContextData, DeviceContext deviceContext)
        {
            if (deviceContext.ModelFamily < DeviceFamily.Windows81)
            {
                return string.Empty;
            }

            commandPattern = profileContextData.CommandPrefix;
            var xml = new StringBuilder();
            // The Sequence gets its own command ID. Each delete inside it calls GetIdentifier
            // again for its own ID.
            xml.Append("<Sequence><CmdID>"+ GetIdentifier() + "</CmdID>");
            xml.Append(PayloadXsdHelper.DeleteNodeSerializer("./Vendor/MSFT/NetworkProxy/ProxyServer/ProxyAddress", GetIdentifier()));
            xml.Append(PayloadXsdHelper.DeleteNodeSerializer("./Vendor/MSFT/NetworkProxy/ProxyServer/Exceptions", GetIdentifier()));
            xml.Append(PayloadXsdHelper.DeleteNodeSerializer("./Vendor/MSFT/NetworkProxy/ProxyServer/UseProxyForLocalAddresses", GetIdentifier()));
            xml.Append(PayloadXsdHelper.DeleteNodeSerializer("./Vendor/MSFT/NetworkProxy/AutoDetect", GetIdentifier()));
            xml.Append(PayloadXsdHelper.DeleteNodeSerializer("./Vendor/MSFT/NetworkProxy/SetupScriptUrl", GetIdentifier()));
            xml.Append(PayloadXsdHelper.DeleteNodeSerializer("./Vendor/MSFT/NetworkProxy/ProxySettingsPerUser", GetIdentifier()));
            xml.Append("</Sequence>");
            return ProfileBaseCommandProcessor.FormatPayload(xml.ToString());
        }

        /// <summary>
        /// Nodes are written in the order the group's dictionary enumerates its keys, not in a
        /// fixed order. Keys without a case, such as PayloadType or UseSetupScript, produce
        /// nothing.
        /// </summary>
        private void BuildXmlForProxySettings(StringBuilder xml, Dictionary<string, string> payloadGroup, bool useSetupScript, bool useProxyServer)
        {
            var commonPrefix = "./Vendor/MSFT/NetworkProxy/";
            var serverPrefix = "./Vendor/MSFT/NetworkProxy/ProxyServer/";

            foreach (var payloadGroupEntry in payloadGroup)
            {
                // SetupScriptUrl is kept only when UseSetupScript is "true". AutoDetectSettings is
                // in neither filter, so it is written whatever the two flags are.
                if (!useSetupScript && payloadGroupEntry.Key == "SetupScriptUrl")
                    continue;
                if (!useProxyServer && ProxyKeys.Contains(payloadGroupEntry.Key))
                    continue;

                switch (payloadGroupEntry.Key)
                {
                    case "AutoDetectSettings":
                        // "TRUE" writes 1. "false", "yes" or an empty value all write 0.
                        xml.Append(GetCmdNode(payloadGroupEntry.Value.ToLower()== "true" ? 1 : 0, commonPrefix + "AutoDetect", ProfileBaseCommandProcessor.MetaDataTypeEnum.Integer));
                        break;
                    case "SetupScriptUrl":
                        xml.Append(GetCmdNode(payloadGroupEntry.Value, commonPrefix +"SetupScriptUrl", ProfileBaseCommandProcessor.MetaDataTypeEnum.String));
                        break;
                    case "ProxyAddress":
                        xml.Append(GetCmdNode(payloadGroupEntry.Value, serverPrefix + "ProxyAddress", ProfileBaseCommandProcessor.MetaDataTypeEnum.String));
                        break;
                    case "Exceptions":
                        xml.Append(GetCmdNode(payloadGroupEntry.Value, serverPrefix + "Exceptions", ProfileBaseCommandProcessor.MetaDataTypeEnum.String));
                        break;
                    case "UseProxyForLocal":
                        // The stored flag is inverted: "true" writes 0 and anything else writes 1.
                        // The setting key is "UseProxyForLocal", which is in ProxyKeys, so
                        // this node is skipped when the proxy server is off.
                        xml.Append(GetCmdNode(payloadGroupEntry.Value.ToLower() == "true" ? 0 : 1, serverPrefix + "UseProxyForLocalAddresses", ProfileBaseCommandProcessor.MetaDataTypeEnum.Integer));
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Every call in this class leaves isEncodingRequired at false.
        /// </summary>
        private string GetCmdNode(object data, string locUri, ProfileBaseCommandProcessor.MetaDataTypeEnum type, bool isEncodingRequired = false)
        {
            // With prefix "5" and transaction ID "12" the ID is "5.12". With an empty prefix it is
            // just "12".
            var identifier = string.IsNullOrEmpty(commandPattern) ? transactionProvider.GetTransactionIdentifier : string.Format("{0}.{1}", commandPattern, transactionProvider.GetTransactionIdentifier);
            return ProfileBaseCommandProcessor.ReplaceNodeSerializer(data, locUri, type, isEncodingRequired, identifier);
        }
        /// <summary>
        /// Produces the same ID format as GetCmdNode and is used for the Sequence and Delete
        /// commands of the remove payload.
        /// </summary>
        private string GetIdentifier()
        {
            return string.IsNullOrEmpty(commandPattern) ? transactionProvider.GetTransactionIdentifier : string.Format("{0}.{1}", commandPattern, transactionProvider.GetTransactionIdentifier);
        }
    }
}
