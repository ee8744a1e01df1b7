/*
 * Builds a BaselineReport of registry policies and then fills in what the device actually holds.
 * The expected side comes from one of two sources: GPO result metadata filtered by policy type, or
 * a baseline XML file. In that file, the first "setting" element carries a compressed "p"
 * attribute that is decompressed and deserialized into registry actions, and each action becomes a
 * LocalGroupRegistryPolicy with one RegistrySetting. ReadFromDeviceAsync then opens each setting's
 * key under HKEY_LOCAL_MACHINE or under HKEY_USERS for the current user's SID and stores
 * ActualValue. Expected and actual values are both comma-split string lists.
 */
using VELVEREN.Win32.BaselineGPO.Model;
using VELVEREN.Win32.BaselineGPO.Model.Compliance;
using VELVEREN.Win32.BaselineGPO.PolicyCompliance.Extensions;
using VELVEREN.Win32.BaselineGPO.Utilities.Uem;
using VELVEREN.Win32.BaselineGPO.Utilities.Uem.Model;
using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.Utilities.RegistryManager;
using VELVEREN.Win32.Utilities.Wrapper.Abstract;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using System.Xml.Serialization;
using Action = VELVEREN.Win32.BaselineGPO.Utilities.Uem.Model.Action;

namespace VELVEREN.Win32.BaselineGPO.PolicyCompliance
{
    /// <summary>
    /// The base class ProcessLocalGroupPoliciesAsync calls ReadPoliciesFromMetadata when metadata
    /// is supplied and ReadPoliciesFromBaseline otherwise, then passes the non-null result to
    /// ReadFromDeviceAsync; Compression, Helper and FileSystemWrapper come from that base.
    /// </summary>
    public class AdmxComplianceTracker : ComplianceTracker
    {
        private readonly IRegistryManager registryManager;
        private readonly ILogger<AdmxComplianceTracker> logger;

        public IRegistryManager RegistryManager => registryManager;

        public AdmxComplianceTracker(IRegistryManager registryManager, ICompression compression,
                    IHelper helper, IFileSystemWrapper fileSystemWrapper,
                    ILogger<AdmxComplianceTracker> logger) : base(compression, helper, fileSystemWrapper, logger)
        {
            this.logger = logger;
            this.registryManager = registryManager;
        }

        public override BaselineReport ReadPoliciesFromBaseline(string policyFileLocation)
        {
            return ReadRegistryPoliciesFromFile(policyFileLocation);
        }

        /// <summary>
        /// exportFilePath is ignored here; the passed report is mutated in place and the same
        /// instance is returned.
        /// </summary>
        public override Task<BaselineReport> ReadFromDeviceAsync(BaselineReport baselineReport, string exportFilePath = null)
        {
            return ReadFromRegistryAsync(baselineReport);
        }

        public override BaselineReport ReadPoliciesFromMetadata(GpoResult reportMetadata, bool? activeUserSession = true)
        {
            // A null session flag is treated as an active session, so user-class policies are kept
            // along with machine-class ones.
            return ReadRegistryPoliciesFromMetadata(reportMetadata, activeUserSession ?? true);
        }

        /// <summary>
        /// Reads registry policy data from GPO metadata, keeping ADMX, registry, firewall and service policies
        /// and, when no user session is active, only machine-level policies.
        /// </summary>
        /// <param name="reportMetadata">
        /// Parsed GPO result metadata containing policy compliance information for the current user or machine.
        /// </param>
        /// <param name="activeUserSession">
        /// Indicates whether an active user session exists; if not, only machine-level policies are kept.
        /// </param>
        /// <returns>
        /// A <see cref="BaselineReport"/> containing the selected registry policies.
        /// </returns>
        private BaselineReport ReadRegistryPoliciesFromMetadata(GpoResult reportMetadata, bool activeUserSession)
        {
            var report = new BaselineReport();
            // Policies of any other type are dropped, so a metadata set with no matching types
            // yields an empty list rather than null.
            var compliantPolicies = reportMetadata.Policies
                .Where(x => x.PolicyType == PolicyType.AdmX ||
                            x.PolicyType == PolicyType.WindowsRegistry ||
                            x.PolicyType == PolicyType.WindowsFirewall ||
                            x.PolicyType == PolicyType.WindowsService);

            if (!activeUserSession)
            {
                // Class is compared case-insensitively, so "machine" is kept while "User" is
                // dropped.
                compliantPolicies = compliantPolicies.Where(x => string.Equals("Machine", x.Class, StringComparison.OrdinalIgnoreCase));
            }

            report.LocalGroupRegistryPolicies= compliantPolicies.Select(
                registryPolicy => registryPolicy.ToLocalGroupRegistryPolicy()).ToList();
            return report;
        }

        private BaselineReport ReadRegistryPoliciesFromFile(string fileName)
        {
            // A missing file, a missing setting element and a missing "p" attribute each log and
            // return null, which the base class treats as a failure and stops before reading the
            // device.
            if (!FileSystemWrapper.IsFileExists(fileName))
            {
                logger.LogError("Registry file name does not exist {fileName}", fileName);
                return null;
            }
            var xdoc = XDocument.Parse(FileSystemWrapper.ReadAllText(fileName));
            // Matching on LocalName ignores any XML namespace, and only the first matching element
            // anywhere in the tree is used.
            var element = xdoc.Descendants().FirstOrDefault(element => element.Name.LocalName.Equals("setting"));
            if (element == null)
            {
                logger.LogError("Xml file {fileName} containing invalid setting element", fileName);
                return null;
            }
            var xAttribute = element.Attributes().FirstOrDefault(attribute => attribute.Name.LocalName.Equals("p"));
            if (xAttribute == null)
            {
                logger.LogError("Xml file {fileName} containing invalid attribute", fileName);
                return null;
            }
            var baselineReport = new BaselineReport
            {
                LocalGroupRegistryPolicies = new List<LocalGroupRegistryPolicy>()
            };

            // The decompressed text is itself XML and is logged in full at debug level before
            // deserialization.
            var decompressedContent = Compression.Decompress(xAttribute.Value);
            logger.LogDebug("Decompressed content - {decompressedContent}", decompressedContent);

            // The root name is overridden to "setting" so the decompressed document maps onto
            // SettingRoot.
            var serializer = new XmlSerializer(typeof(SettingRoot), new XmlRootAttribute("setting"));
            using (var reader = new StringReader(decompressedContent))
            {
                var settingRoot = (SettingRoot)serializer.Deserialize(reader);
                foreach (var rsetting in settingRoot.Settings)
                {
                    // Actions come from the setting's single PolicyElement.Element and from every
                    // entry in Elements. Duplicates are removed per list only, so the same key and
                    // value name appearing in two lists still yields two policies.
                    if (rsetting.PolicyElement != null && rsetting.PolicyElement.Element != null)
                    {
                        rsetting.PolicyElement.Element.Actions = PickLastDuplicateAction(rsetting.PolicyElement.Element.Actions);
                        foreach (var action in rsetting.PolicyElement.Element.Actions)
                        {
                            AddActionToLocalGroupRegistryPolicies(baselineReport, action);
                        }
                    }

                    foreach (var element1 in rsetting.Elements)
                    {
                        element1.Actions = PickLastDuplicateAction(element1.Actions);
                        foreach (var action in element1.Actions)
                        {
                            AddActionToLocalGroupRegistryPolicies(baselineReport, action);
                        }
                    }
                }
                return baselineReport;
            }
        }

        /// <summary>
        /// Each action yields its own policy, with the value name used for both PolicyName and
        /// RegistryPolicy.
        /// </summary>
        private void AddActionToLocalGroupRegistryPolicies(BaselineReport baselineReport, Action action)
        {
            var localGroupRegistryPolicy = new LocalGroupRegistryPolicy
            {
                PolicyName = action.ValueName,
                RegistrySetting = new List<RegistrySetting>
                {
                    new()
                    {
                        // Doubled backslashes collapse to one, so the text A\\B becomes A\B before
                        // the hive prefix is matched in ReadFromRegistryAsync.
                        RegistryKey = action.Key.Replace("\\\\", "\\"),
                        RegistryPolicy = action.ValueName,
                        ActionType = (action.RegistryAction != null) ? (GpoSettingActionType)Enum.Parse(typeof(GpoSettingActionType), action.RegistryAction.ToString()) : default(GpoSettingActionType),
                        ExpectedValue = !action.ValueData.Contains(',') ? new List<string> { action.ValueData } : action.ValueData.Split(',').ToList()
                    }
                }
            };

            baselineReport.LocalGroupRegistryPolicies.Add(localGroupRegistryPolicy);
        }

        private async Task<BaselineReport> ReadFromRegistryAsync(BaselineReport baselineReport)
        {
            // The SID is fetched once per call and substituted into every HKCU-style key.
            var accountId = await Helper.GetCurrentUserSidAsync().ConfigureAwait(false);
            logger.LogDebug("ReadFromRegistry - Baseline uuid: {BaselineUuid} User id {UserId} - User name {UserName}",
                baselineReport.BaselineUuid, accountId, Helper.GetCurrentUserName());
            foreach (var localGroupRegistryPolicy in baselineReport.LocalGroupRegistryPolicies)
            {
                foreach (var registrySetting in localGroupRegistryPolicy.RegistrySetting)
                {
                    string registryKeyValue;
                    RegistryKey baseRegistryKey;
                    // For "HKLM*\Software\X", the LocalMachine hive is used with the path
                    // "Software\X". For "HKCU*\Software\X", the Users hive is used with the path
                    // "<sid>\Software\X", and the backslash after the prefix is kept.
                    if (registrySetting.RegistryKey.Contains("HKLM*"))
                    {
                        baseRegistryKey = RegistryManager.OpenBaseKey(RegistryHive.LocalMachine);
                        registryKeyValue = registrySetting.RegistryKey.Replace("HKLM*\\", string.Empty);
                    }
                    else
                    {
                        baseRegistryKey = RegistryManager.OpenBaseKey(RegistryHive.Users);
                        registryKeyValue = registrySetting.RegistryKey.Replace("HKCU*", accountId);
                    }
                    // The base key is disposed at the end of each setting's iteration, after its
                    // subkey.
                    using var baseKeyHandle = baseRegistryKey;
                    // For RemoveAllValues, ActualValue lists the value names present under the
                    // key, and null names become an empty list.
                    if (registrySetting.ActionType == GpoSettingActionType.RemoveAllValues)
                    {
                        using var subKey = RegistryManager.OpenSubKey(baseRegistryKey, registryKeyValue);
                        var valueNames = registryManager.GetValueNames(subKey);
                        registrySetting.ActualValue = (valueNames ?? Array.Empty<string>()).ToList();
                    }
                    else
                    {
                        using var subKey = RegistryManager.OpenSubKey(baseRegistryKey, registryKeyValue);
                        // The value name is trimmed before lookup, and null is the default when
                        // the value is absent.
                        var policyValue = RegistryManager.GetValue<string>(subKey, registrySetting.RegistryPolicy?.Trim(), null);
                        logger.LogDebug("Registry value of the key {path} - {policy} is - {value}",
                            registryKeyValue, registrySetting.RegistryPolicy?.Trim(), policyValue ?? "Registry value is null");
                        // A null or empty value gives an empty list; otherwise it is split on
                        // commas, so "1,2" becomes ["1","2"].
                        registrySetting.ActualValue = !string.IsNullOrEmpty(policyValue)
                            ? policyValue.Split(',').ToList()
                            : new List<string>();
                    }
                }
            }
            return baselineReport;
        }

        /// <summary>
        /// Actions are grouped by value name and key, and the last action in each group wins. For
        /// example, [k/v=1, k/v=2, k/w=3] gives [k/v=2, k/w=3], in order of each group's first
        /// appearance. A null list gives an empty list, so callers can iterate without a null
        /// check.
        /// </summary>
        private List<Action> PickLastDuplicateAction(List<Action> actions)
        {
            return actions == null ? new List<Action>() : actions.GroupBy(action => new { action.ValueName, action.Key })
                .Select(action => action.Last()).ToList();
        }
    }
}
