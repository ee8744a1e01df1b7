/*
 * Builds SyncML payloads for PassportForWork PIN and biometric policies. Install sends one Replace
 * command for each recognised setting in every passport payload group, while remove sends Replace
 * commands that reset a fixed list of keys to default values, wrapped in one Atomic element. Both
 * paths go through GenerateCommandsFromKeys, which maps a key to a CSP path under ./User/ or
 * ./Device/ and the tenant, picks a boolean or integer format and appends the serialized command.
 * Command IDs come from the transaction provider, prefixed with the profile's command prefix that
 * each Generate call stores in commandPattern before it builds anything.
 */
using LanvaRen.UEM.SyncML.Generator.Implementations;
using LanvaRen.UEM.SyncML.Generator.Interfaces;
using LanvaRen.UEM.SyncML.Generator.Profiles.Enum;
using LanvaRen.UEM.SyncML.Generator.Profiles.Interface;
using IPayloadGenerator = LanvaRen.UEM.SyncML.Generator.Profiles.Interface.IPayloadGenerator;
using LanvaRen.UEM.SyncML.Generator.Profiles.Model;
using LanvaRen.UEM.SyncML.Generator.Xsd;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using static LanvaRen.UEM.SyncML.Generator.Xsd.ProfileBaseCommandProcessor;

namespace LanvaRen.UEM.SyncML.Generator.Profiles.PayloadGenerators
{
    public class PassportPayloadGenerator : IPayloadGenerator, IRemovePayloadGenerator
    {
        private readonly ITransactionProvider transactionProvider;
        /// <summary>
        /// Set at the start of each Generate method and read by GetTransactionIdentifier; while
        /// empty, IDs carry no prefix.
        /// </summary>
        private string commandPattern = string.Empty;
        public PassportPayloadGenerator(ITransactionProvider transactionProvider = null)
        {
            // Falls back to a new TransactionProvider when none is injected.
            this.transactionProvider = transactionProvider ?? new TransactionProvider();
        }

        /// <summary>
        /// The remove payload depends only on scope, tenant, model family and prefix, not on the
        /// profile's other settings.
        /// </summary>
        public bool IsRemovePayloadCacheable => true;
		
        public string GenerateInstallPayload(ProfileContext profileContextData, DeviceContext deviceContext)
        {
            commandPattern = profileContextData.CommandPrefix;
            StringBuilder xml = new StringBuilder();
            // The indexer requires every payload group to contain a PayloadType entry; a group
            // without one throws KeyNotFoundException instead of being skipped.
            IEnumerable<Dictionary<string, string>> settings = profileContextData.ProfilePayloadSettings.ProfilePayload
                .Where(x => x["PayloadType"] == "com.lanvaren.winrt.passport");
            // Only a context equal to "USER", ignoring case, targets the user branch; any other
            // value, including null, gives ./Device/.
            var payloadContextFolder = string.Equals(profileContextData.ProfilePayloadSettings.ProfileContext, "USER", StringComparison.OrdinalIgnoreCase)
                ? "./User/"
                : "./Device/";
            foreach (var payloadGroup in settings)
            {
                // The profile-level tenant may be empty here, in which case each group supplies
                // its own TenantId.
                this.BuildXmlForPassportSettings(xml, payloadGroup, payloadContextFolder , profileContextData.IdentityProviderTenantId, deviceContext.ModelFamily);
            }
            // Unlike the remove payload, the install commands are not wrapped in an Atomic
            // element.
            return ProfileBaseCommandProcessor.FormatPayload(xml.ToString());
        }

        public string GenerateRemovePayload(ProfileContext profileContextData, DeviceContext deviceContext)
        {
			commandPattern = profileContextData.CommandPrefix;
            StringBuilder xml = new StringBuilder();
            // These are the same keys GenerateCommandsFromKeys knows; each is sent with no value,
            // so it receives its default.
            List<string> passportKeys = new List<string>
            {
                "UsePassport",
                "MinPinLength",
                "MaxPinLength",
                "UppercaseLetters",
                "LowercaseLetters",
                "Digits",
                "SpecialCharacters",
                "UseBiometric",
                "Tpm",
                "EnablePinRecovery"
            };
            // nameof(Context.User) yields "User", compared case-insensitively, so it matches the
            // same inputs as the "USER" check on install.
            string payloadContextFolder = string.Equals(profileContextData.ProfilePayloadSettings.ProfileContext, nameof(Context.User), StringComparison.OrdinalIgnoreCase)
                ? "./User/"
                : "./Device/";
            // Without a profile-level tenant, the first TenantId found across all passport groups
            // is used; if there is none, tenantId stays null.
            string tenantId = string.IsNullOrEmpty(profileContextData.IdentityProviderTenantId)
                ? profileContextData.ProfilePayloadSettings.ProfilePayload.Where(x => x["PayloadType"] == "com.lanvaren.winrt.passport")
                    .SelectMany(payloadGroup => payloadGroup.Where(x => x.Key.Equals("TenantId")).Select(y => y.Value)).FirstOrDefault()
                : profileContextData.IdentityProviderTenantId;
            foreach (string key in passportKeys)
            {
                if (!key.Equals("TenantId", StringComparison.CurrentCultureIgnoreCase))
                {
                    this.GenerateCommandsFromKeys(xml, payloadContextFolder, tenantId, deviceContext.ModelFamily, key);
                }
            }
            // The Atomic's own CmdID is requested only after all inner commands have taken theirs.
            return ProfileBaseCommandProcessor.FormatPayload(@"<Atomic><CmdID>" + this.GetTransactionIdentifier() + "</CmdID>" + xml + "</Atomic>");
        }

        /// <summary>
        /// Builds the commands for one payload group; a non-empty tenantId from the profile
        /// overrides the group's own TenantId.
        /// </summary>
        private void BuildXmlForPassportSettings(StringBuilder xml, Dictionary<string, string> payloadGroup, string profileContext, string tenantId, ModelFamily deviceModel)
        {
            if(string.IsNullOrEmpty(tenantId))
            {
                tenantId = payloadGroup.Where(x => x.Key.Equals("TenantId")).Select(y => y.Value).FirstOrDefault();
            }

            foreach (var payloadGroupSetting in payloadGroup)
            {
                // TenantId only fills the path segment and is not a policy of its own.
                if (!payloadGroupSetting.Key.Equals("TenantId", StringComparison.CurrentCultureIgnoreCase))
                {
                    this.GenerateCommandsFromKeys(xml, profileContext, tenantId, deviceModel, payloadGroupSetting.Key, payloadGroupSetting.Value);
                }
            }
        }

        /// <summary>
        /// A null value marks the remove path, where each key gets the default written in its case.
        /// </summary>
        private void GenerateCommandsFromKeys(StringBuilder xml, string profileContext, string tenantId, ModelFamily deviceModel, string key,  string value = null)
        {
            string passportPolicyPath = string.Empty;
            MetaDataTypeEnum format = MetaDataTypeEnum.Integer;
            var policyValue = string.Empty;
            // Keys with no case here, such as PayloadType, leave passportPolicyPath empty, so the
            // check after the switch drops them.
            switch (key)
            {
                case "UsePassport":
                    passportPolicyPath = string.Format("{0}Vendor/MSFT/PassportForWork/{1}/Policies/UsePassportForWork", profileContext, tenantId);
                    // With no value, as on remove, UsePassport falls back to true, so removing the
                    // profile turns PIN sign-in back to true rather than off.
                    policyValue = value ?? "true";
                    format = MetaDataTypeEnum.Boolean;
                    break;
                case "MinPinLength":
                    passportPolicyPath = string.Format("{0}Vendor/MSFT/PassportForWork/{1}/Policies/PINComplexity/MinimumPINLength", profileContext, tenantId);
                    policyValue = value ?? "4";
                    break;
                case "MaxPinLength":
                    passportPolicyPath = string.Format("{0}Vendor/MSFT/PassportForWork/{1}/Policies/PINComplexity/MaximumPINLength", profileContext, tenantId);
                    policyValue = value ?? "127";
                    break;
                case "UppercaseLetters":
                    passportPolicyPath = string.Format("{0}Vendor/MSFT/PassportForWork/{1}/Policies/PINComplexity/UppercaseLetters", profileContext, tenantId);
                    policyValue = value ?? "0";
                    break;
                case "LowercaseLetters":
                    passportPolicyPath = string.Format("{0}Vendor/MSFT/PassportForWork/{1}/Policies/PINComplexity/LowercaseLetters", profileContext, tenantId);
                    policyValue = value ?? "0";
                    break;
                case "Digits":
                    passportPolicyPath = string.Format("{0}Vendor/MSFT/PassportForWork/{1}/Policies/PINComplexity/Digits", profileContext, tenantId);
                    policyValue = value ?? "0";
                    break;
                case "SpecialCharacters":
                    passportPolicyPath = string.Format("{0}Vendor/MSFT/PassportForWork/{1}/Policies/PINComplexity/SpecialCharacters", profileContext, tenantId);
                    policyValue = value ?? "0";
                    break;
                case "UseBiometric":
                    // Ignores profileContext and tenant; model families ordered below
                    // Windows10MobileUpdate1 get the older path without the Biometrics node. This
                    // relies on the enum's numeric order.
                    passportPolicyPath = deviceModel < ModelFamily.Windows10MobileUpdate1 ? "./Vendor/MSFT/PassportForWork/UseBiometrics" : "./Device/Vendor/MSFT/PassportForWork/Biometrics/UseBiometrics";
                    format = MetaDataTypeEnum.Boolean;
                    policyValue = value ?? "false";
                    break;
                case "Tpm":
                    passportPolicyPath = string.Format("{0}Vendor/MSFT/PassportForWork/{1}/Policies/RequireSecurityDevice", profileContext, tenantId);
                    format = MetaDataTypeEnum.Boolean;
                    policyValue = value ?? "false";
                    break;
                case "EnablePinRecovery":
                    passportPolicyPath = string.Format("{0}Vendor/MSFT/PassportForWork/{1}/Policies/EnablePinRecovery", profileContext, tenantId);
                    format = MetaDataTypeEnum.Boolean;
                    policyValue = value ?? "false";
                    break;
            }
            
            // Skips unknown keys and also settings whose value is empty or whitespace, so blank
            // input sends no command instead of an empty one.
            if (string.IsNullOrWhiteSpace(passportPolicyPath) || string.IsNullOrWhiteSpace(policyValue)) return;
            // The value is lower-cased, so an input of "True" is sent as "true"; each command
            // requests its own transaction identifier.
            xml.Append(ProfileBaseCommandProcessor.ReplaceNodeSerializer(policyValue.ToLower(), passportPolicyPath, format, false, this.GetTransactionIdentifier(), null, false));
        }
        private string GetTransactionIdentifier()
        {
            // With prefix "5" and a provider identifier of "12", the result is "5.12"; with no
            // prefix it is just "12".
            return (string.IsNullOrEmpty(commandPattern)) ?  transactionProvider.GetTransactionIdentifier : $"{commandPattern}.{transactionProvider.GetTransactionIdentifier}";
        }
    }
}
