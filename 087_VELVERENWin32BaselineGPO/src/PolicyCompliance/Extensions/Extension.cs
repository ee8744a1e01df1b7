/*
 * Compares policy baseline data with values read from the machine and builds a compliance summary
 * from the result. ReplaceExpectedValue copies read-back values into the baseline's ActualValue
 * fields, and the Merge methods combine two lists with entries from the second list winning.
 * ToSamplePayloadAsync counts policies and compliant ones, and ToNonCompliantPolicies lists the
 * failing policy ids. Both rely on Matches, MatchKeys and the same per-action rules for registry
 * settings, so the two stay in step only if those rules are edited together. The To* converters
 * turn GpoResultPolicy entries into local policy models, and string values are split by
 * SplitCommaSeperatedWithinSquareBracket.
 */
namespace VELVEREN.Win32.BaselineGPO.PolicyCompliance.Extensions
{
    using System.Text.RegularExpressions;
    using VELVEREN.Win32.BaselineGPO.Model;
    using VELVEREN.Win32.BaselineGPO.Model.Compliance;
    using Core.Provider;
    using Microsoft.Extensions.Logging;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;

    public static class Extension
    {
        /// <summary>
        /// Replaces the Expected Value in the sourceSecurityPolicies with Actual value from destinationSecurityPolicies
        /// </summary>
        /// <param name="source">Source Security Policies</param>
        /// <param name="destination">Destination Security Policies</param>
        public static void ReplaceExpectedValue(this List<SecurityPolicySection> source, List<SecurityPolicySection> destination)
        {
            // Either list being null makes the call a no-op, so ActualValue keeps whatever it held
            // before.
            if (destination == null || source == null)
            {
                return;
            }

            foreach (var section in source)
            {
                // Sections are paired by name, ignoring case. A source section with no partner in
                // the destination is left untouched.
                var destinationSection = destination.FirstOrDefault(sp => string.Equals(sp.Name, section.Name, StringComparison.OrdinalIgnoreCase));

                if (destinationSection != null)
                {
                    foreach (var key in section.Keys.Select(key => key.Key))
                    {
                        // The dictionary is searched as key/value pairs. When no key matches,
                        // FirstOrDefault yields a default pair whose Value is null, so the branch
                        // below stores an empty list.
                        var iniSection = destinationSection.Keys.FirstOrDefault(iniSectionKey => iniSectionKey.Key.Equals(key, StringComparison.InvariantCultureIgnoreCase));
                        // The destination's ExpectedValue becomes the source's ActualValue, so the
                        // destination list is expected to hold the values read from the machine.
                        section.Keys[key].ActualValue = iniSection.Value != null ? iniSection.Value.ExpectedValue : new List<string>();
                    }
                }
            }
        }

        /// <summary>
        /// Replaces the Expected Value in the sourceLocalGroupAuditPolicies with Actual value from destinationLocalGroupAuditPolicies
        /// </summary>
        /// <param name="source">Source Local Group Audit Policies</param>
        /// <param name="destination">Destination Local Group Audit Policies</param>
        public static void ReplaceExpectedValue(this List<LocalGroupAuditPolicy> source, List<LocalGroupAuditPolicy> destination)
        {
            if (destination != null && source != null)
            {
                foreach (var auditPolicy in source)
                {
                    foreach (var auditSetting in auditPolicy.AuditSettings)
                    {
                        // Settings are paired by SubCategoryGuid across all destination policies,
                        // not by policy id.
                        var destinationAuditPolicy = destination.FirstOrDefault(auditpolicy => auditpolicy.AuditSettings.Any(
                            destinationAuditSetting => destinationAuditSetting.SubCategoryGuid.Equals(auditSetting.SubCategoryGuid)));
                        // When no destination setting shares the guid, ActualValue becomes an
                        // empty string rather than null.
                        auditSetting.ActualValue = destinationAuditPolicy?.AuditSettings?.FirstOrDefault(destinationAuditSetting => destinationAuditSetting.SubCategoryGuid.Equals(auditSetting.SubCategoryGuid))?.ActualValue ?? string.Empty;
                    }
                }
            }
        }

        /// <summary>
        /// Merges the audit policies from both LocalGroupAuditPolicy list.
        /// </summary>
        /// <param name="source">The source list.</param>
        /// <param name="destination">The destination list.</param>
        public static void MergeAuditPolicies(this List<LocalGroupAuditPolicy> source, List<LocalGroupAuditPolicy> destination)
        {
            // With an empty source the result is simply a copy of the destination, in the
            // destination's order.
            if (source.Count == 0)
            {
                source.AddRange(destination);
                return;
            }

            List<LocalGroupAuditPolicy> localGroupAuditPolicies = new List<LocalGroupAuditPolicy>();
            List<Guid> subCategoryGuids = new List<Guid>();
            // Each audit setting in a source policy adds one entry. A destination policy that
            // holds that setting's guid replaces it; otherwise the source policy itself is kept. A
            // source policy with two settings therefore contributes two entries.
            foreach (LocalGroupAuditPolicy sourceAuditPolicy in source)
            {
                foreach (Guid subCategoryGuid in sourceAuditPolicy.AuditSettings.Select(sourceAuditSetting => sourceAuditSetting.SubCategoryGuid))
                {
                    LocalGroupAuditPolicy auditPolicy = destination.FirstOrDefault(auditPolicy => auditPolicy.AuditSettings.Any(auditSetting => auditSetting.SubCategoryGuid.Equals(subCategoryGuid)));
                    if (auditPolicy != null)
                    {
                        // Guids recorded here let the step below skip destination policies that
                        // were already taken in.
                        subCategoryGuids.Add(subCategoryGuid);
                        localGroupAuditPolicies.Add(auditPolicy);
                    }
                    else
                    {
                        localGroupAuditPolicies.Add(sourceAuditPolicy);
                    }
                }
            }

            // Only destination policies sharing no guid with any matched source setting are
            // appended, after all source-derived entries.
            var policies = destination.Where(auditPolicy => !subCategoryGuids.Any(subCategoryGuid => auditPolicy.AuditSettings.Any(auditSetting => auditSetting.SubCategoryGuid.Equals(subCategoryGuid))));

            if (policies != null)
            {
                localGroupAuditPolicies.AddRange(policies);
            }

            // The source is cleared first, so it holds only the merged entries.
            source.Clear();
            source.AddRange(localGroupAuditPolicies);
        }

        /// <summary>
        /// Merges the security policies from both SecurityPolicySection list.
        /// </summary>
        /// <param name="source">The source list.</param>
        /// <param name="destination">The destination list.</param>
        public static void MergeSecurityPolicies(this List<SecurityPolicySection> source, List<SecurityPolicySection> destination)
        {
            // An empty source takes every destination section as is.
            if (source.Count == 0)
            {
                source.AddRange(destination);
                return;
            }

            List<SecurityPolicySection> securityPolicySections = new List<SecurityPolicySection>();
            List<string> policyNames = new List<string>();
            foreach (var sourceSecurityPolicy in source)
            {
                // Names are compared ordinally and case-sensitively here, unlike the ignore-case
                // match in ReplaceExpectedValue.
                var securityPolicy = destination.FirstOrDefault(securityPolicy => securityPolicy.Name.Equals(sourceSecurityPolicy.Name));
                if (securityPolicy != null)
                {
                    policyNames.Add(securityPolicy.Name);
                    securityPolicySections.Add(securityPolicy);
                }
                else
                {
                    securityPolicySections.Add(sourceSecurityPolicy);
                }
            }

            // Destination sections whose name matched none of the source sections are appended
            // after the source-ordered entries.
            var policies = destination.Where(auditPolicy => !policyNames.Contains(auditPolicy.Name));

            if (policies != null)
            {
                securityPolicySections.AddRange(policies);
            }

            // The source's existing sections are replaced by the merged results.
            source.Clear();
            source.AddRange(securityPolicySections);
        }

        public static async Task<BaselineSample?> ToSamplePayloadAsync(this BaselineReport baselineReport, IBaselineStatusProvider baselineStatusProvider, ILogger logger)
        {
            // Registry and audit policies count one per policy, but security policy counts one per
            // key across all sections. The total mixes these two units.
            int auditPolicyCount = baselineReport.LocalGroupAuditPolicies?.Count ?? 0;
            int registryPolicyCount = baselineReport.LocalGroupRegistryPolicies?.Count ?? 0;
            int securityPolicyCount = baselineReport.LocalGroupSecurityPolicy?.Sections?.Sum(section => section?.Keys?.Count ?? 0) ?? 0;

            logger.LogDebug("AuditPolicyCount {auditPolicyCount} - RegistryPolicyCount {registryPolicyCount} - SecurityPolicyCount {securityPolicyCount}", auditPolicyCount, registryPolicyCount, securityPolicyCount);

            int policyCount = auditPolicyCount + registryPolicyCount + securityPolicyCount;

            // Null signals that there is nothing to report, and no baseline status lookup is made.
            if (policyCount == 0)
            {
                return null;
            }

            // A registry policy is compliant only if every one of its settings passes. Action
            // types not listed in the switch pass by default.
            int registryCompliantPolicyCount = baselineReport.LocalGroupRegistryPolicies?.Count(policy =>
            {
                return policy.RegistrySetting.All(registrySetting =>
                {
                    bool passed = true;
                    logger.LogDebug("Registry key {key} - {policy}", registrySetting.RegistryKey, registrySetting.RegistryPolicy);
                    switch (registrySetting.ActionType)
                    {
                        case GpoSettingActionType.AddValue:
                            passed = registrySetting.ExpectedValue.Matches(registrySetting.ActualValue, logger);
                            break;
                        case GpoSettingActionType.RemoveValue:
                            // For a value that should be removed, a null or empty actual value
                            // counts as removed.
                            passed = registrySetting.ActualValue == null || registrySetting.ActualValue.Count == 0;
                            break;
                        case GpoSettingActionType.RemoveAllValues:
                            // For a key whose values should all be removed, what remains must
                            // equal exactly the set of value names that AddValue settings under
                            // the same key put back. Names are compared ignoring case, and order
                            // and duplicates do not count.
                            passed = MatchKeys(
                                        [.. policy.RegistrySetting.Where(x => string.Equals(registrySetting.RegistryKey, x.RegistryKey) && x.ActionType == GpoSettingActionType.AddValue).Select(x => x.RegistryPolicy)],
                                        registrySetting.ActualValue,
                                        logger);
                            break;
                    }

                    return passed;
                });
            }) ?? 0;

            // An audit policy counts as compliant if any of its settings matches.
            // ToNonCompliantPolicies flags it if any setting differs, so a policy with mixed
            // settings appears in both.
            int auditCompliantPolicyCount = baselineReport.LocalGroupAuditPolicies?.Count(policy =>
            {
                return policy.AuditSettings.Exists(
                    auditSetting =>
                    {
                        logger.LogDebug("AuditSetting {SubCategory}, Expected value {ExpectedValue} - Actual value {ActualValue}", auditSetting.SubCategory, auditSetting.ExpectedValue, auditSetting.ActualValue);
                        // This is a plain string equality, without the trimming and backslash
                        // handling used by Matches.
                        return auditSetting.ExpectedValue.Equals(auditSetting.ActualValue);
                    });
            }) ?? 0;

            // Each security key that matches adds one. The sum runs over every section, matching
            // how securityPolicyCount was built.
            int securityCompliantPolicyCount = baselineReport.LocalGroupSecurityPolicy?.Sections?.Sum(policy => policy.Keys.Count(key =>
            {
                logger.LogDebug("Security policy Key {Key}", key.Key);
                return key.Value.ExpectedValue.Matches(key.Value.ActualValue, logger);
            })) ?? 0;

            logger.LogDebug("RegistryCompliantPolicyCount - {registryCompliantPolicyCount}, AuditCompliantPolicyCount - {auditCompliantPolicyCount}, SecurityCompliantPolicyCount - {securityCompliantPolicyCount}", registryCompliantPolicyCount, auditCompliantPolicyCount, securityCompliantPolicyCount);

            int compliantPolicyCount = registryCompliantPolicyCount + auditCompliantPolicyCount + securityCompliantPolicyCount;

            // Integer division truncates the percentage. For example, 7 compliant out of 9 gives
            // 700 / 9 = 77.
            int complianceLevel = compliantPolicyCount > 0 ? (compliantPolicyCount * 100) / policyCount : 0;

            BaselineSample sample = new BaselineSample
            {
                Uuid = baselineReport.BaselineUuid,
                PolicyCount = policyCount,
                CompliantPolicyCount = compliantPolicyCount,
                ComplianceLevel = complianceLevel,
                Id = baselineReport.Id,
                NonCompliantPolicies = baselineReport.ToNonCompliantPolicies(logger),
            };

            // Status and version come from the provider, looked up by the baseline uuid as a
            // string.
            var baselineInfo = await baselineStatusProvider.GetBaselineStatusAsync(baselineReport.BaselineUuid.ToString()).ConfigureAwait(false);
            if (baselineInfo is null)
            {
                // Without stored status the sample reports Failed at version 1, and
                // InstalledInUserSession keeps its default.
                sample.Status = Core.Model.Status.Failed;
                sample.Version = 1;
            }
            else
            {
                sample.Status = baselineInfo.Status;
                sample.Version = baselineInfo.BaselineVersion;
                // A missing InstalledInUserSession value is reported as true.
                sample.InstalledInUserSession = baselineInfo.InstalledInUserSession ?? true;
            }

            return sample;
        }


        public static List<BaselinePolicy>? ToNonCompliantPolicies(this BaselineReport baselineReport, ILogger logger)
        {
            // Without report metadata no list is built, and the caller's sample carries null
            // instead of an empty list.
            if (baselineReport.ReportMetadata == null)
            {
                return null;
            }

            // The checks below mirror the registry compliance rules in ToSamplePayloadAsync,
            // inverted, so a policy is listed if any one of its settings violates.
            var registryPolicies = baselineReport.LocalGroupRegistryPolicies?
            .Where(policy => policy.RegistrySetting.Exists(registrySetting =>
            {
                var hasViolation = false;

                switch (registrySetting.ActionType)
                {
                    case GpoSettingActionType.AddValue:
                        hasViolation = !registrySetting.ExpectedValue.Matches(registrySetting.ActualValue, logger);
                        break;
                    case GpoSettingActionType.RemoveValue:
                        // A null ActualValue gives a null comparison, which is treated as no
                        // violation, the same as an empty list.
                        hasViolation = registrySetting.ActualValue?.Count > 0;
                        break;
                    case GpoSettingActionType.RemoveAllValues:
                        hasViolation = !MatchKeys(
                            [.. policy.RegistrySetting.Where(x =>
                            string.Equals(registrySetting.RegistryKey, x.RegistryKey) &&
                            x.ActionType == GpoSettingActionType.AddValue).Select(x => x.RegistryPolicy)],
                            registrySetting.ActualValue,
                            logger);
                        break;
                }

                return hasViolation;
            }))
            .Select(localGroupRegistryPolicy => new BaselinePolicy { Uuid = Guid.Parse(localGroupRegistryPolicy.PolicyUuid), ErrorCode = 5000 });

            var auditPolicies = baselineReport.LocalGroupAuditPolicies?.Where(
                policy => policy.AuditSettings
                .Exists(auditSetting => !auditSetting.ExpectedValue.Equals(auditSetting.ActualValue)))
                .Select(localGroupAuditPolicy => new BaselinePolicy { Uuid = Guid.Parse(localGroupAuditPolicy.PolicyUuid), ErrorCode = 5000 });

            // A section is listed once if any of its keys fails Matches. The count in
            // ToSamplePayloadAsync is per key, so one listed section can stand for several failing
            // keys.
            var securityPolicies = baselineReport.LocalGroupSecurityPolicy?.Sections?.Where(
                                                policy => policy.Keys.Any(
                                                    key => !(key.Value.ExpectedValue.Matches(key.Value.ActualValue, logger))))
                                                .Select(securitySection => new BaselinePolicy { Uuid = Guid.Parse(securitySection.PolicyUuid), ErrorCode = 5000 });

            List<BaselinePolicy> baselinePolicies = new List<BaselinePolicy>();

            // The result lists registry policies first, then audit, then security. A null category
            // adds nothing.
            baselinePolicies.AddRange(registryPolicies ?? new List<BaselinePolicy>());
            baselinePolicies.AddRange(auditPolicies ?? new List<BaselinePolicy>());
            baselinePolicies.AddRange(securityPolicies ?? new List<BaselinePolicy>());

            return baselinePolicies;
        }

        public static LocalGroupRegistryPolicy ToLocalGroupRegistryPolicy(this GpoResultPolicy policy)
        {
            LocalGroupRegistryPolicy registryPolicy = new LocalGroupRegistryPolicy()
            {
                PolicyName = policy.DisplayName,
                PolicyUuid = policy.Uuid,
            };

            List<RegistrySetting> registrySettingList = new List<RegistrySetting>();

            // Each setting is mapped by its Type through a cast to the matching class. Types not
            // listed in the switch are dropped without a log entry.
            foreach (var setting in policy.Settings)
            {
                switch (setting.Type)
                {
                    case PolicyType.AdmX:
                        registrySettingList.Add((setting as GpoAdmxSetting).ToRegistrySetting());
                        break;
                    case PolicyType.WindowsFirewall:
                        registrySettingList.Add((setting as GPOFirewallSetting).ToRegistrySetting());
                        break;
                    case PolicyType.WindowsRegistry:
                        registrySettingList.Add((setting as GPORegistrySetting).ToRegistrySetting());
                        break;
                    case PolicyType.WindowsService:
                        registrySettingList.Add((setting as GPOWindowsServiceSetting).ToRegistrySetting());
                        break;
                }
            }

            registryPolicy.RegistrySetting = registrySettingList;

            return registryPolicy;
        }

        public static LocalGroupAuditPolicy ToLocalGroupAuditPolicy(this GpoResultPolicy policy)
        {
            LocalGroupAuditPolicy localGroupAuditPolicy = new LocalGroupAuditPolicy()
            {
                PolicyName = policy.DisplayName,
                PolicyUuid = policy.Uuid,
            };

            List<AuditSetting> auditSettings = new List<AuditSetting>();

            // Only the first AdvancedAudit setting is converted, so AuditSettings ends up with
            // zero or one entry.
            var gpoAdvanceagedAuditSetting = policy.Settings.FirstOrDefault(s => s.Type.Equals(PolicyType.AdvancedAudit));
            if (gpoAdvanceagedAuditSetting != null)
            {
                auditSettings.Add((gpoAdvanceagedAuditSetting as GpoAdvancedAuditSetting).ToAuditSetting());
            }

            localGroupAuditPolicy.AuditSettings = auditSettings;

            return localGroupAuditPolicy;
        }

        /// <summary>
        /// To the security policy section.
        /// </summary>
        /// <param name="policy">The policy.</param>
        /// <param name="logger">The logger.</param>
        /// <returns>SecurityPolicySection.</returns>
        public static SecurityPolicySection ToSecurityPolicySection(this GpoResultPolicy policy, ILogger logger)
        {
            // Only the first setting of the policy is read, and any further settings are ignored.
            var gpoSetting = policy.Settings.FirstOrDefault();
            if (gpoSetting == null)
            {
                logger.LogDebug("No security settings found in report Metadata");
                // An empty section has no Name or Keys. Callers get this same empty result for no
                // settings, a wrong cast or a non-LocalSecurity type.
                return new SecurityPolicySection();
            }

            if (gpoSetting.Type.Equals(PolicyType.LocalSecurity))
            {
                var gpoLocalSecuritySetting = gpoSetting as GpoLocalSecuritySetting;
                List<string> valueList = new List<string>();

                if (gpoLocalSecuritySetting == null)
                {
                    logger.LogDebug("Security setting is not the correct type.");
                    return new SecurityPolicySection();
                }

                // Array values are cast straight to string[]. Any other value is turned into text
                // and split, so a string like "[a, b]" gives "a" and "b".
                if (gpoLocalSecuritySetting.Value is Array)
                {
                    logger.LogDebug("local security value is an array : {value}", gpoLocalSecuritySetting.Value);
                    valueList.AddRange((string[])gpoLocalSecuritySetting.Value);
                }
                else
                {
                    logger.LogDebug("local security value is a string {value}", gpoLocalSecuritySetting.Value);
                    string[] stringValues = SplitCommaSeperatedWithinSquareBracket(gpoLocalSecuritySetting.Value.ToString());
                    valueList.AddRange(stringValues);
                }

                // The dictionary key joins the bracketed section and key name. For example,
                // section "System Access" and key "MinimumPasswordAge" give "[System
                // Access]MinimumPasswordAge". ActualValue is left unset here and is filled later
                // by ReplaceExpectedValue.
                var securityPolicy = new SecurityPolicySection
                {
                    Name = gpoLocalSecuritySetting.Section,
                    PolicyUuid = policy.Uuid,
                    Keys = new Dictionary<string, IniValue>
                    {
                        {
                            "[" + gpoLocalSecuritySetting.Section + "]" + gpoLocalSecuritySetting.Key,
                            new IniValue
                            {
                                ExpectedValue = valueList
                            }
                        },
                    },
                };

                return securityPolicy;
            }

            return new SecurityPolicySection();
        }

        /// <summary>
        /// Compares expected and actual values in a SecurityPolicySection.
        /// </summary>
        /// <param name="expectedValues">The list of expected values.</param>
        /// <param name="actualValues">The list of actual values.</param>
        /// <param name="logger">The logger.</param>
        /// <returns><c>true</c> if the expected and actual values match; otherwise, <c>false</c>.</returns>
        public static bool Matches(this List<string> expectedValues, List<string> actualValues, ILogger logger)
        {
            // No expected values means nothing is required, so any actual value, even null,
            // passes.
            if (expectedValues.Count == 0)
            {
                return true;
            }

            var isMatches = expectedValues.All(expectedValue =>
            {
                // Blank expected entries are skipped, so a list holding only blank entries passes.
                if (string.IsNullOrEmpty(expectedValue))
                {
                    return true;
                }

                // Every non-blank expected value must equal at least one actual value. A null
                // actual list fails as soon as any expected value is non-blank.
                return actualValues != null && actualValues.Any(actualValue =>
                {
                    // Both sides have doubled backslashes collapsed and are trimmed, so "C:\\Temp
                    // " equals "C:\Temp". The comparison is still case-sensitive.
                    actualValue = actualValue?.Replace("\\\\", "\\").Trim();
                    expectedValue = expectedValue?.Replace("\\\\", "\\").Trim();

                    var isMatches = string.Equals(actualValue, expectedValue, StringComparison.Ordinal);

                    logger.LogDebug("{actualValue} == {expectedValue}: {isMatches}", actualValue, expectedValue, isMatches);
                    return isMatches;
                });
            });

            logger.LogDebug("Matches - {matches}", isMatches);

            return isMatches;
        }

        /// <summary>
        /// Compares the expected keys with the actual keys, ignoring case.
        /// </summary>
        /// <param name="expectedKeys">The list of expected keys.</param>
        /// <param name="actualKeys">The list of actual keys.</param>
        /// <param name="logger">The logger.</param>
        /// <returns><c>true</c> if both hold the same keys; otherwise, <c>false</c>.</returns>
        private static bool MatchKeys(this List<string> expectedKeys, List<string> actualKeys, ILogger logger)
        {
            // Null lists count as empty, and the hash sets drop case-insensitive duplicates. So
            // {"A", "b"} matches {"B", "a", "a"}: both sets hold two keys and each expected key is
            // found.
            var expectedKeysHash = new HashSet<string>(expectedKeys ?? [], StringComparer.OrdinalIgnoreCase);
            var actualKeysHash = new HashSet<string>(actualKeys ?? [], StringComparer.OrdinalIgnoreCase);

            // Equal counts plus every expected key being found means the two sets are equal.
            return expectedKeysHash.Count == actualKeysHash.Count && expectedKeysHash.All(expectedKey =>
            {
                var isFound = actualKeysHash.Contains(expectedKey);
                logger.LogDebug("{ExpectedKey} is {Found}", expectedKey, isFound ? "found" : "not found");
                return isFound;
            });
        }

        private static RegistrySetting ToRegistrySetting(this GPORegistrySetting gpoRegistrySetting)
        {
            RegistrySetting registrySetting = new RegistrySetting()
            {
                RegistryKey = gpoRegistrySetting.Key,
                RegistryPolicy = gpoRegistrySetting.ValueName,
                ActionType = gpoRegistrySetting.Action,
            };

            // Array values are copied as they are. Other values are split on every comma without
            // trimming, so "1, 2" yields "1" and " 2".
            if (gpoRegistrySetting.Value is Array)
            {
                registrySetting.ExpectedValue = ((string[])gpoRegistrySetting.Value).ToList();
            }
            else
            {
                string[] commaSeparatedValues = gpoRegistrySetting.Value.ToString().Split(',');
                registrySetting.ExpectedValue = commaSeparatedValues.ToList();
            }

            return registrySetting;
        }

        private static AuditSetting ToAuditSetting(this GpoAdvancedAuditSetting gpoAdvancedAuditSetting)
        {
            AuditSetting auditSetting = new AuditSetting()
            {
                InclusionSetting = gpoAdvancedAuditSetting.InclusionSetting,
                ExclusionSetting = gpoAdvancedAuditSetting.ExclusionSetting,
                PolicyTarget = gpoAdvancedAuditSetting.PolicyTarget,
                SubCategoryGuid = Guid.Parse(gpoAdvancedAuditSetting.SubCategoryGUID),
                SubCategory = gpoAdvancedAuditSetting.SubCategory,
                BaselineValue = gpoAdvancedAuditSetting.SettingValue.ToString(),
            };

            return auditSetting;
        }

        /// <summary>
        /// Convert.ToInt32 returns the enum's numeric value. It throws OverflowException when that
        /// value lies outside the int range.
        /// </summary>
        public static int ToInt(this Enum value)
        {
            return Convert.ToInt32(value);
        }

        /// <summary>
        /// Cleans a value list written as text and splits it into trimmed items. An empty input
        /// returns a single empty string, not an empty array.
        /// </summary>
        public static string[] SplitCommaSeperatedWithinSquareBracket(this string commaSeparatedValue)
        {
            var pattern = "\\[(?<values>.*)\\]";

            // Every backslash and double quote is removed, along with Windows line breaks. A lone
            // newline left over is turned into a space by the whitespace collapse below.
            commaSeparatedValue = commaSeparatedValue.Replace(Environment.NewLine, string.Empty).Replace("\\", string.Empty).Replace("\"", string.Empty);
            commaSeparatedValue = Regex.Replace(commaSeparatedValue, @"\s+", " ");

            // The match is greedy, so text between the first '[' and the last ']' is kept. Input
            // without brackets is used whole.
            if (Regex.IsMatch(commaSeparatedValue, pattern))
            {
                commaSeparatedValue = Regex.Match(commaSeparatedValue, pattern).Groups["values"].Value;
            }

            commaSeparatedValue = commaSeparatedValue.Trim();

            char seperator = ',';

            // The lookahead splits only at commas followed by a balanced number of double quotes.
            // With quotes stripped above, each comma qualifies, so "[ a, b ,c ]" becomes "a", "b"
            // and "c".
            var pattern2x = new Regex(seperator.ToString() + "(?=(?:[^\"]*\"[^\"]*\")*(?![^\"]*\"))");
            var list = pattern2x.Split(commaSeparatedValue);
            for (int i = 0; i < list.Length; i++)
            {
                string s = list[i];
                s = s.Trim();
                list[i] = s;
            }

            return list;
        }
    }
}
