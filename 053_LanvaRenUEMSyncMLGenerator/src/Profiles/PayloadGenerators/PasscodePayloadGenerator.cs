/*
 * Produces SyncML Replace commands for the DeviceLock policy nodes under
 * ./Vendor/MSFT/Policy/Config/DeviceLock from passcode payloads, plus a removal that sets
 * DevicePasswordEnabled to 1. Install walks every passcode payload. For each one,
 * CreatePasscodeXML writes DevicePasswordEnabled as 0, reads the complexity flag and lets
 * AddPasscodeSettingsToXML map each recognized key to one node through GetCmdNode. Removal looks
 * only at the first passcode payload and returns nothing when that payload defers to the
 * protection agent. Each Generate method stores the command prefix before any identifier is drawn,
 * because GetTransactionIdentifier prefixes every CmdID with it.
 */
namespace LanvaRen.UEM.SyncML.Generator.Profiles.PayloadGenerators
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using LanvaRen.UEM.SyncML.Generator.Interfaces;
    using LanvaRen.UEM.SyncML.Generator.Profiles.Model;
    using LanvaRen.UEM.SyncML.Generator.Xsd;
    using Implementations;
    using Interface;
    using IPayloadGenerator = LanvaRen.UEM.SyncML.Generator.Profiles.Interface.IPayloadGenerator;

    /// <summary>
    /// The passcode payload generator
    /// </summary>
    public class PasscodePayloadGenerator : IPayloadGenerator, IRemovePayloadGenerator
    {
        /// <summary>
        /// The use protection agent for windows 10 devices.
        /// </summary>
        public const string UseProtectionAgentForWindows10Devices = "UseProtectionAgentForWindows10Devices";

        /// <summary>
        /// The transaction provider
        /// </summary>
        private readonly ITransactionProvider transactionProvider;

        /// <summary>
        /// Command Pattern.
        /// </summary>
        private string commandPattern = string.Empty;

        /// <summary>
        /// Initializes a new instance of the <see cref="PasscodePayloadGenerator"/> class.
        /// </summary>
        public PasscodePayloadGenerator(ITransactionProvider transactionProvider = null)
        {
            // A null provider argument is replaced with a new TransactionProvider.
            this.transactionProvider = transactionProvider ?? new TransactionProvider();
        }

        /// <summary>
        /// Gets a value indicating whether If false, this remove command it's not cached (Wifi is a special case)
        /// </summary>
        public bool IsRemovePayloadCacheable => true;

        /// <summary>
        /// The generate install payload method
        /// </summary>
        /// <param name="profileContextData">The profile context data</param>
        /// <param name="deviceContext">The service provider</param>
        /// <returns>The install payload</returns>
        public string GenerateInstallPayload(ProfileContext profileContextData, DeviceContext deviceContext)
        {
            // This must run before CreatePasscodeXML, whose identifiers are all built from the
            // stored prefix.
            this.commandPattern = profileContextData.CommandPrefix;

            // Passcode XML creation
            var passcodePayload = new StringBuilder();
            // Every payload of the passcode type is converted in order and the formatted fragments
            // are concatenated; with none, the install payload is an empty string.
            var passcodePayloads = profileContextData.ProfilePayloadSettings.ProfilePayload.Where(x => x["PayloadType"] == "com.lanvaren.winrt.passcode");

            foreach (Dictionary<string, string> payload in passcodePayloads)
            {
                passcodePayload.Append(this.CreatePasscodeXML(payload));
            }

            return passcodePayload.ToString();
        }

        /// <summary>
        /// The generate remove payload method
        /// </summary>
        /// <param name="profileContextData">The profile context data</param>
        /// <param name="deviceContext">The service provider</param>
        /// <returns>The remove payload</returns>
        public string GenerateRemovePayload(ProfileContext profileContextData, DeviceContext deviceContext)
        {
            this.commandPattern = profileContextData.CommandPrefix;

            // First throws an InvalidOperationException when the profile has no passcode payload,
            // unlike the install path, which just returns empty.
            var passcodePayloads = profileContextData.ProfilePayloadSettings.ProfilePayload.First(x => x["PayloadType"] == "com.lanvaren.winrt.passcode");

            // Only the value "true", in any letter case, skips removal; a missing key or any other
            // value goes on to build the command.
            if (passcodePayloads.ContainsKey(UseProtectionAgentForWindows10Devices) && passcodePayloads[UseProtectionAgentForWindows10Devices].Equals("true", StringComparison.OrdinalIgnoreCase))
            {
                return string.Empty;
            }

            // Turn the device password requirement off
            var payload = ProfileBaseCommandProcessor.ReplaceNodeSerializer("1", "./Vendor/MSFT/Policy/Config/DeviceLock/DevicePasswordEnabled", ProfileBaseCommandProcessor.MetaDataTypeEnum.Integer, this.GetTransactionIdentifier());
            // The Replace's identifier was drawn above, so the Atomic wrapper's CmdID comes from a
            // later GetTransactionIdentifier call.
            const string SyncMlCommandSequence = "<Atomic>" +
                                      "<CmdID>{0}</CmdID>" +
                                      "{1}" +
                                      "</Atomic>";
            return ProfileBaseCommandProcessor.FormatPayload(string.Format(SyncMlCommandSequence, this.GetTransactionIdentifier(), payload));
        }

        /// <summary>
        /// The create Passcode XML
        /// </summary>
        /// <param name="payloadGroup">The payload group</param>
        /// <returns>The passcode xml</returns>
        private string CreatePasscodeXML(Dictionary<string, string> payloadGroup)
        {
            StringBuilder passcodeXml = new StringBuilder();
            // This identifier serves only the DevicePasswordEnabled command; each later node draws
            // its own through GetCmdNode.
            string transactionId = this.GetTransactionIdentifier();
            // DevicePasswordEnabled is written as 0 here, the opposite of the 1 that the remove
            // path writes to turn the requirement off.
            passcodeXml.Append(ProfileBaseCommandProcessor.ReplaceNodeSerializer("0", "./Vendor/MSFT/Policy/Config/DeviceLock/DevicePasswordEnabled", ProfileBaseCommandProcessor.MetaDataTypeEnum.Integer, transactionId));

            // A missing DevicePasswordComplexity key means no complex password. A present value
            // must be "true" or "false" in any case, or bool.Parse throws a FormatException.
            payloadGroup.TryGetValue("DevicePasswordComplexity", out string strComplexityFlag);
            bool isComplexPasswordRequired = strComplexityFlag != null && bool.Parse(strComplexityFlag);

            // The flag is computed before the loop, so MinimumDevicePasswordComplexCharacters can
            // be gated wherever it falls in the dictionary's enumeration order.
            this.AddPasscodeSettingsToXML(payloadGroup, passcodeXml, isComplexPasswordRequired);

            return ProfileBaseCommandProcessor.FormatPayload(passcodeXml.ToString());
        }

        /// <summary>
        /// Appends passcode payload settings to xml.
        /// </summary>
        /// <param name="payloadGroup">Payload Group.</param>
        /// <param name="xml">Xml string builder.</param>
        /// <param name="isComplexPasswordRequired">Is complex password required.</param>
        private void AddPasscodeSettingsToXML(Dictionary<string, string> payloadGroup, StringBuilder xml, bool isComplexPasswordRequired)
        {
            // Commands follow the dictionary's enumeration order, and keys not handled by the
            // switch, such as PayloadType, produce nothing.
            foreach (KeyValuePair<string, string> payload in payloadGroup)
            {
                string cspUrl;
                string value = payload.Value;
                switch (payload.Key)
                {
                    case "DevicePasswordComplexity":
                        cspUrl = "./Vendor/MSFT/Policy/Config/DeviceLock/AllowSimpleDevicePassword";
                        // Complexity "true" writes AllowSimpleDevicePassword as 0 and anything
                        // else writes 1. The lowercase comparison ignores case but not surrounding
                        // spaces, so "TRUE" gives 0 and " true" gives 1.
                        int intValResult = (value.ToLower() == "true") ? 0 : 1;
                        xml.Append(this.GetCmdNode(intValResult, cspUrl, ProfileBaseCommandProcessor.MetaDataTypeEnum.Integer));
                        break;
                    case "IsAlphanumericDevicePasswordRequired":
                        cspUrl = "./Vendor/MSFT/Policy/Config/DeviceLock/AlphanumericDevicePasswordRequired";
                        // The same inverted mapping applies here: "true" writes
                        // AlphanumericDevicePasswordRequired as 0 and any other value writes 1.
                        int alphaNumericResult = (value.ToLower() == "true") ? 0 : 1;
                        xml.Append(this.GetCmdNode(alphaNumericResult, cspUrl, ProfileBaseCommandProcessor.MetaDataTypeEnum.Integer));
                        break;
                    case "MinimumDevicePasswordComplexCharacters":
                        // The complex-character minimum is sent only when the complexity flag is
                        // true; otherwise the key is skipped.
                        if (isComplexPasswordRequired)
                        {
                            cspUrl = "./Vendor/MSFT/Policy/Config/DeviceLock/MinDevicePasswordComplexCharacters";
                            xml.Append(this.GetCmdNode(int.Parse(value), cspUrl, ProfileBaseCommandProcessor.MetaDataTypeEnum.Integer));
                        }

                        break;
                    case "MinimumPasswordLength":
                        cspUrl = "./Vendor/MSFT/Policy/Config/DeviceLock/MinDevicePasswordLength";
                        // Numeric settings go through int.Parse, so a non-integer value throws and
                        // no install payload is returned.
                        xml.Append(this.GetCmdNode(int.Parse(value), cspUrl, ProfileBaseCommandProcessor.MetaDataTypeEnum.Integer));
                        break;
                    case "MinimumPasswordAge":
                        cspUrl = "./Vendor/MSFT/Policy/Config/DeviceLock/MinimumPasswordAge";
                        xml.Append(this.GetCmdNode(int.Parse(value), cspUrl, ProfileBaseCommandProcessor.MetaDataTypeEnum.Integer));
                        break;
                    case "DevicePasswordExpiration":
                        cspUrl = "./Vendor/MSFT/Policy/Config/DeviceLock/DevicePasswordExpiration";
                        xml.Append(this.GetCmdNode(int.Parse(value), cspUrl, ProfileBaseCommandProcessor.MetaDataTypeEnum.Integer));
                        break;
                    case "DeviceLockTimeout":
                        cspUrl = "./Vendor/MSFT/Policy/Config/DeviceLock/MaxInactivityTimeDeviceLock";
                        xml.Append(this.GetCmdNode(int.Parse(value), cspUrl, ProfileBaseCommandProcessor.MetaDataTypeEnum.Integer));
                        break;
                    case "MaximumNumberOfFailedAttempts":
                        cspUrl = "./Vendor/MSFT/Policy/Config/DeviceLock/MaxDevicePasswordFailedAttempts";
                        xml.Append(this.GetCmdNode(int.Parse(value), cspUrl, ProfileBaseCommandProcessor.MetaDataTypeEnum.Integer));
                        break;
                    case "PasswordHistory":
                        cspUrl = "./Vendor/MSFT/Policy/Config/DeviceLock/DevicePasswordHistory";
                        xml.Append(this.GetCmdNode(int.Parse(value), cspUrl, ProfileBaseCommandProcessor.MetaDataTypeEnum.Integer));
                        break;
                }
            }
        }

        /// <summary>
        /// Gets command syncml node
        /// </summary>
        /// <param name="data">value in the xml</param>
        /// <param name="locUri">Location uri</param>
        /// <param name="type">value type</param>
        /// <param name="isEncodingRequired">encoding required</param>
        /// <returns>Returns syncml node.</returns>
        private string GetCmdNode(object data, string locUri, ProfileBaseCommandProcessor.MetaDataTypeEnum type, bool isEncodingRequired = false)
        {
            // Each node gets its own identifier, so a payload draws one identifier for
            // DevicePasswordEnabled plus one per emitted setting.
            string transactionId = this.GetTransactionIdentifier();
            return ProfileBaseCommandProcessor.ReplaceNodeSerializer(data, locUri, type, isEncodingRequired, transactionId);
        }

        /// <summary>
        /// SyncML transaction ID for the batch.
        /// </summary>
        /// <returns>The identifier for the new batch.</returns>
        private string GetTransactionIdentifier()
        {
            // Example: with prefix "3" and provider identifier "7" the result is "3.7". An empty
            // or null prefix returns the provider identifier alone.
            if (!string.IsNullOrEmpty(this.commandPattern))
            {
                return $"{this.commandPattern}.{this.transactionProvider.GetTransactionIdentifier}";
            }

            return this.transactionProvider.GetTransactionIdentifier;
        }
    }
}
