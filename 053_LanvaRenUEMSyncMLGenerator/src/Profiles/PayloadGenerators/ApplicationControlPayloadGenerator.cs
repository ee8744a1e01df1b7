/*
 * Builds SyncML commands that push AppLocker rule collections to a profile's
 * ApplicationLaunchRestrictions node on Windows devices, or delete that node on removal. On
 * install, each application-control payload entry names a blob and a flag. When the flag is true,
 * the blob's XML policy is read and split into its RuleCollection elements. These become an Add
 * for the profile node, an Add or Delete per collection group, and one Atomic holding Replace
 * commands for the enforced groups' policies. Every CmdID is the transaction identifier, prefixed
 * by the profile's command prefix, which each public method stores in a field before any helper
 * reads it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Encodings.Web;
using System.Xml;
using System.Xml.Linq;
using LanvaRen.UEM.SyncML.Generator.Implementations;
using LanvaRen.UEM.SyncML.Generator.Interfaces;
using LanvaRen.UEM.SyncML.Generator.Profiles.Helper;
using LanvaRen.UEM.SyncML.Generator.Profiles.Interface;
using IPayloadGenerator = LanvaRen.UEM.SyncML.Generator.Profiles.Interface.IPayloadGenerator;
using LanvaRen.UEM.SyncML.Generator.Profiles.Model;
using LanvaRen.UEM.SyncML.Generator.Xsd;

namespace LanvaRen.UEM.SyncML.Generator.Profiles.PayloadGenerators
{
    /// <summary>
    /// This class is used to generate SyncML payload for Application Allow/Black List.
    /// </summary>
    public class ApplicationControlPayloadGenerator : IPayloadGenerator, IRemovePayloadGenerator
    {
        /// <summary>
        /// Payload keys are matched against these names case-insensitively.
        /// </summary>
        private const string AppLockerPolicyFileBlobId = "AppLockerPolicyFileBlobId";
        private const string ImportSampleDeviceConfiguration = "ImportSampleDeviceConfiguration";
        private readonly ITransactionProvider transactionProvider;
        /// <summary>
        /// Holds the command prefix of the current call; both public Generate methods set it first,
        /// and every helper that builds a CmdID reads it.
        /// </summary>
        private string commandPattern = string.Empty;

        public ApplicationControlPayloadGenerator(ITransactionProvider transactionProvider = null)
        {
            // A null argument falls back to a new TransactionProvider, so callers may omit it.
            this.transactionProvider = transactionProvider ?? new TransactionProvider();
        }

        public bool IsRemovePayloadCacheable => true;

        /// <summary>
        /// Generates SyncML payload for Application control for Windows 10 devices.
        /// </summary>
        /// <param name="profileContextData">Profile context data</param>
        /// <param name="deviceContext">Device context data</param>
        public string GenerateInstallPayload(ProfileContext profileContextData, DeviceContext deviceContext)
        {
            // Must be stored before GenerateWindows10AppControlXml runs, because the helpers build
            // CmdIDs from this field.
            commandPattern = profileContextData.CommandPrefix;
            var syncMlBuilder = new StringBuilder();
            syncMlBuilder.Append(this.GenerateWindows10AppControlXml(profileContextData));
            return syncMlBuilder.ToString();
        }

        /// <summary>
        /// Generates Remove SyncML payload for Application control for Windows 10 devices.
        /// </summary>
        /// <param name="profileContextData">Profile context data</param>
        /// <param name="deviceContext">Device context data</param>
        public string GenerateRemovePayload(ProfileContext profileContextData, DeviceContext deviceContext)
        {
            commandPattern = profileContextData.CommandPrefix;
            var profileUniqueKey = profileContextData.ProfilePayloadSettings.ProfileUniqueKey;
            // For example, prefix "3" and identifier 7 give CmdID "3.7"; a null or empty prefix
            // gives the bare identifier.
            var cmdId = string.IsNullOrEmpty(commandPattern) ? transactionProvider.GetTransactionIdentifier : $"{commandPattern}.{transactionProvider.GetTransactionIdentifier}";
            return ProfileBaseCommandProcessor.FormatPayload(PayloadXsdHelper.DeleteNodeSerializer($"./Vendor/MSFT/AppLocker/ApplicationLaunchRestrictions/{profileUniqueKey}", cmdId));
        }


        /// <summary>
        /// Generates the SyncML payload for devices 
        /// </summary>
        /// <param name="profileContext"></param>
        private string GenerateWindows10AppControlXml(ProfileContext profileContext)
        {
            var syncMlBuilder = new StringBuilder();
            // Both values are declared outside the loop, so a later payload that lacks one of the
            // keys reuses the value left by the previous payload.
            var blobId = 0;
            var importSampleDeviceConfiguration = false;
            var applicationControlPayloads = profileContext.ProfilePayloadSettings.ProfilePayload.Where(x => x["PayloadType"] == "com.lanvaren.windows.applicationcontrol");
            foreach (var payloadData in applicationControlPayloads)
            {
                foreach (var payloadKeyValue in payloadData)
                {
                    var key = payloadKeyValue.Key;
                    var value = payloadKeyValue.Value;
                    if (string.Equals(key, AppLockerPolicyFileBlobId, StringComparison.OrdinalIgnoreCase))
                    {
                        // An unparsable value sets blobId to 0, since TryParse writes the default
                        // on failure.
                        int.TryParse(value, out blobId);
                    }
                    else if (string.Equals(key, ImportSampleDeviceConfiguration, StringComparison.OrdinalIgnoreCase))
                    {
                        bool.TryParse(value, out importSampleDeviceConfiguration);
                    }
                }
                // Payloads whose flag is false or unparsable contribute nothing to the output.
                if (importSampleDeviceConfiguration)
                {
                    // Takes the first blob with the matching Id; when none matches, the stream is
                    // null and the payload is silently skipped.
                    var blobData = profileContext.BlobData.Where(x => x.Id == blobId).Select(x => x.Stream).FirstOrDefault();
                    if (blobData != null)
                    {
                        var appLockerPolicyString = new StringBuilder();
                        // Disposing the reader also closes the blob stream, so it cannot be read
                        // again afterwards.
                        using (var sr = new StreamReader(blobData, Encoding.UTF8))
                        {
                            appLockerPolicyString.Append(sr.ReadToEnd());
                        }
                        var policyString = appLockerPolicyString.ToString();
                        var newXmlPayload = PrepareXmlPayload(policyString, profileContext.ProfilePayloadSettings.ProfileUniqueKey);
                        // Output from several matching payloads is concatenated in payload order.
                        syncMlBuilder.Append(newXmlPayload);
                    }
                }
            }
            return syncMlBuilder.ToString();
        }

        private string PrepareXmlPayload(string policyString, string profileUniqueKey)
        {
            var newprofilePayloadBuilder = new StringBuilder();
            var appLockerGroupPolicyNode = new StringBuilder();
            var ruleCollectionDictionary = this.GetRuleCollectionDictionary(policyString);
            // The Add for the profile root is emitted only when the policy holds at least one
            // RuleCollection, so an empty policy yields no root node.
            if (ruleCollectionDictionary.Count > 0)
            {
                newprofilePayloadBuilder.Append(ProfileBaseCommandProcessor.AddNodeSerializerWithoutMeta(string.Empty, $"./Vendor/MSFT/AppLocker/ApplicationLaunchRestrictions/{profileUniqueKey}", string.IsNullOrEmpty(commandPattern) ? transactionProvider.GetTransactionIdentifier : $"{commandPattern}.{transactionProvider.GetTransactionIdentifier}"));
            }
            // Maps lowercase collection types to CSP group names (exe to EXE, msi to MSI, script
            // to Script, dll to DLL, appx to StoreApps); any other type is skipped by the switch.
            foreach (var item in ruleCollectionDictionary)
            {
                switch (item.Key)
                {
                    case "exe":
                        this.CreateAppLockerNode("EXE", profileUniqueKey, item.Value, newprofilePayloadBuilder, appLockerGroupPolicyNode);
                        break;
                    case "msi":
                        this.CreateAppLockerNode("MSI", profileUniqueKey, item.Value, newprofilePayloadBuilder, appLockerGroupPolicyNode);
                        break;
                    case "script":
                        this.CreateAppLockerNode("Script", profileUniqueKey, item.Value, newprofilePayloadBuilder, appLockerGroupPolicyNode);
                        break;
                    case "dll":
                        this.CreateAppLockerNode("DLL", profileUniqueKey, item.Value, newprofilePayloadBuilder, appLockerGroupPolicyNode);
                        break;
                    case "appx":
                        this.CreateAppLockerNode("StoreApps", profileUniqueKey, item.Value, newprofilePayloadBuilder, appLockerGroupPolicyNode);
                        break;
                }
            }

            // The Atomic is appended after all group Add/Delete commands. Even when no collection
            // is enforced, it is still written, holding only its CmdID.
            var cmdId = string.IsNullOrEmpty(commandPattern) ? transactionProvider.GetTransactionIdentifier : $"{commandPattern}.{transactionProvider.GetTransactionIdentifier}";
            var atomicCommand = $"<Atomic><CmdID>{cmdId}</CmdID>{appLockerGroupPolicyNode}</Atomic>";
            // The final Replace turns every "&amp;" into "&", so a re-escaped entity such as
            // "&amp;lt;" becomes "&lt;" again.
            newprofilePayloadBuilder.Append(atomicCommand);
            // We need to replace XML escape characters of bytes to byte conversion.
            return ProfileBaseCommandProcessor.FormatPayload(newprofilePayloadBuilder.ToString()).Replace("&amp;", "&");
        }

        private string CreateAppLockerGroupPolicyNode(string groupingCode, string profileUniqueKey, XElement ruleCollection)
        {
            var appLockerNodeBuilder = new StringBuilder();
            // A missing EnforcementMode attribute gives null, which fails the comparison and is
            // treated like any non-enabled mode.
            var ruleCollectionGroup = ruleCollection.Attribute("EnforcementMode")?.Value;
            if (string.Equals(ruleCollectionGroup, "enabled", StringComparison.InvariantCultureIgnoreCase))
            {
                // HtmlEncoder turns markup characters such as < and > into entities like &lt; and
                // &gt;, so the whole collection element can be carried as a string value.
                var dataToBytes = HtmlEncoder.Default.Encode(ruleCollection.ToString());
                // The encoded collection is written to the group's Policy leaf with string format.
                // Non-enabled collections produce an empty string here, so they add nothing to the
                // Atomic.
                appLockerNodeBuilder.Append(ProfileBaseCommandProcessor.ReplaceNodeSerializer(dataToBytes, $"./Vendor/MSFT/AppLocker/ApplicationLaunchRestrictions/{profileUniqueKey}/{groupingCode}/Policy", ProfileBaseCommandProcessor.MetaDataTypeEnum.String, false, string.IsNullOrEmpty(commandPattern) ? transactionProvider.GetTransactionIdentifier : $"{commandPattern}.{transactionProvider.GetTransactionIdentifier}", null, false));
            }
            return appLockerNodeBuilder.ToString();
        }

        private string CreateAppLockerGroupTypeNode(string groupingCode, string profileUniqueKey, XElement ruleCollection)
        {
            var appLockerNodeBuilder = new StringBuilder();
            var ruleCollectionGroup = ruleCollection.Attribute("EnforcementMode")?.Value;
            // Enabled collections get an Add for their group node. Any other mode, such as
            // AuditOnly or NotConfigured, deletes the group node instead.
            if (string.Equals(ruleCollectionGroup, "enabled", StringComparison.InvariantCultureIgnoreCase))
            {
                appLockerNodeBuilder.Append(ProfileBaseCommandProcessor.AddNodeSerializerWithoutMeta(string.Empty, $"./Vendor/MSFT/AppLocker/ApplicationLaunchRestrictions/{profileUniqueKey}/{groupingCode}", string.IsNullOrEmpty(commandPattern) ? transactionProvider.GetTransactionIdentifier : $"{commandPattern}.{transactionProvider.GetTransactionIdentifier}"));
            }
            else
            {
                appLockerNodeBuilder.Append(ProfileBaseCommandProcessor.FormatPayload(PayloadXsdHelper.DeleteNodeSerializer($"./Vendor/MSFT/AppLocker/ApplicationLaunchRestrictions/{profileUniqueKey}/{groupingCode}", string.IsNullOrEmpty(commandPattern) ? transactionProvider.GetTransactionIdentifier : $"{commandPattern}.{transactionProvider.GetTransactionIdentifier}")));
            }
            return appLockerNodeBuilder.ToString();
        }

        private Dictionary<string, XElement> GetRuleCollectionDictionary(string policyString)
        {
            var resultDictionary = new Dictionary<string, XElement>();
            // The policy text is written to a memory stream so that it can be parsed through an
            // XmlReader with explicit settings.
            var memStream = new MemoryStream();
            using (var writer = new StreamWriter(memStream))
            {
                writer.Write(policyString);
                writer.Flush();
                // Rewinds the stream after writing; otherwise the reader would start at the end
                // and loading would fail.
                memStream.Position = 0;
                // With DtdProcessing.Prohibit, a policy containing a DOCTYPE throws an
                // XmlException. The null resolver stops external resources from being fetched.
                var readerSettings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null, IgnoreWhitespace = true };
                using (var xmlReader = XmlReader.Create(memStream, readerSettings))
                {
                    // Looks only at direct children of the root element and matches their names
                    // case-insensitively, so "RuleCollection" qualifies.
                    foreach (var element in XDocument.Load(xmlReader).Elements().Elements().Where(c => string.Equals(c.Name.ToString(), "rulecollection", StringComparison.InvariantCultureIgnoreCase)))
                    {
                        // The Type value is lowercased as the key, so "Exe" becomes "exe". A
                        // missing Type throws NullReferenceException, and a repeated Type throws
                        // ArgumentException from Add.
                        resultDictionary.Add(element.Attribute("Type").Value.ToLower(), element);
                    }
                }
            }

            return resultDictionary;
        }

        /// <summary>
        /// The group Add/Delete goes into the main builder ahead of the Atomic, while the policy
        /// Replace goes into the builder later wrapped by the Atomic.
        /// </summary>
        private void CreateAppLockerNode(string groupingCode, string profileUniqueKey, XElement ruleCollection, StringBuilder appLockerGroupTypeNode, StringBuilder appLockerGroupPolicyNode)
        {
            appLockerGroupTypeNode.Append(this.CreateAppLockerGroupTypeNode(groupingCode, profileUniqueKey, ruleCollection));
            appLockerGroupPolicyNode.Append(this.CreateAppLockerGroupPolicyNode(groupingCode, profileUniqueKey, ruleCollection));
        }
    }
}
