/*
 * Reads local security policy settings into the LocalGroupSecurityPolicy sections of a
 * BaselineReport, from a live SecEdit export of the device, from a baseline INI file, or from GPO
 * report metadata. The device and baseline paths both parse an INI file through the shared parser.
 * They then flatten each key's expected values by splitting comma-separated text inside square
 * brackets. The device path writes the parsed values into the report passed in, while the other
 * two build a new report.
 */
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.BaselineGPO.Interface;
using VELVEREN.Win32.BaselineGPO.Model;
using VELVEREN.Win32.BaselineGPO.Model.Compliance;
using VELVEREN.Win32.BaselineGPO.PolicyCompliance.Extensions;
using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.Utilities.Wrapper.Abstract;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace VELVEREN.Win32.BaselineGPO.PolicyCompliance
{
    public class SecurityPolicyComplianceTracker : ComplianceTracker
    {
        private readonly IIniFileParser? iniFileParser;
        private readonly ILogger<SecurityPolicyComplianceTracker> logger;
        private readonly IBaselineHelper baselineHelper;

        public IIniFileParser? IniFileParser => iniFileParser;

        public SecurityPolicyComplianceTracker(Utilities.Uem.ICompression compression, IHelper helper, IBaselineHelper baselineHelper, IIniFileParser iniFileParser, IFileSystemWrapper fileSystemWrapper,  ILogger<SecurityPolicyComplianceTracker> logger) :
            base(compression, helper, fileSystemWrapper, logger)
        {
            this.logger = logger;
            this.baselineHelper = baselineHelper;
            this.iniFileParser = iniFileParser;
        }


        public override Task<BaselineReport?> ReadFromDeviceAsync(BaselineReport baseline, string exportFilePath = null)
        {
            // The export always writes to the same backup.ini under the temp folder, so the earlier
            // file is removed before each run.
            var baselinePath = Path.Combine(Helper.TempFolderPath(), "Baseline");
            // The export writes into this folder, so it must exist before SecEdit runs.
            FileSystemWrapper.CreateDirectory(baselinePath);

            var iniFilePath = Path.Combine(baselinePath, "backup.ini");

            var secEditFile = Environment.ExpandEnvironmentVariables(@"%windir%\system32\SecEdit.exe");
            var secEditArg = $" /export /CFG \"{iniFilePath}\" /quiet";

            if (FileSystemWrapper.IsFileExists(iniFilePath))
            {
                FileSystemWrapper.DeleteFile(iniFilePath);
            }

            // Success is judged only by whether the INI file exists afterwards. Deleting the
            // earlier file is what makes that check mean this run produced it.
            baselineHelper.StartSecEditProcess(secEditFile, secEditArg);

            if (!FileSystemWrapper.IsFileExists(iniFilePath))
            {
                logger.LogError("Failed to export the security policies {iniFilePath}", iniFilePath);
                return Task.FromResult((BaselineReport?)null);
            }

            var sections = GetSecurityPolicySectionFromIniFile(iniFilePath);

            sections = SplitSectionValueWithCommaSeperated(sections);

            // The caller's report is updated and that same instance is returned.
            baseline.LocalGroupSecurityPolicy.Sections.ReplaceExpectedValue(sections);

            return Task.FromResult(baseline);
        }

        public override BaselineReport? ReadPoliciesFromBaseline(string policyFileLocation)
        {
            var sections = GetSecurityPolicySectionFromIniFile(policyFileLocation);

            // A missing file gives null rather than a report with no sections, so callers can tell
            // the two apart.
            if (sections == null)
            {
                return null;
            }

            sections = SplitSectionValueWithCommaSeperated(sections);

            return new BaselineReport()
            {
                LocalGroupSecurityPolicy = new LocalGroupSecurityPolicy()
                {
                    Sections = sections
                }
            };
        }

        public override BaselineReport? ReadPoliciesFromMetadata(GpoResult reportMetadata, bool? hasActiveUserSession)
        {
            var baseline = new BaselineReport()
            {
                LocalGroupSecurityPolicy = new LocalGroupSecurityPolicy()
            };

            // Only LocalSecurity policies are kept. If there are none, Sections ends up as an
            // empty list, not null.
            var filteredSecurityPolicies = reportMetadata.Policies.Where(policy => policy.PolicyType.Equals(PolicyType.LocalSecurity));

            baseline.LocalGroupSecurityPolicy.Sections = filteredSecurityPolicies.Select(securityPolicy => securityPolicy.ToSecurityPolicySection(logger)).ToList();

            return baseline;
        }

        /// <summary>
        /// Logs and returns null when the file is missing. Otherwise it returns whatever sections
        /// the parser produced for that path.
        /// </summary>
        private List<SecurityPolicySection>? GetSecurityPolicySectionFromIniFile(string iniFile)
        {
            if (!FileSystemWrapper.IsFileExists(iniFile))
            {
                logger.LogError("Ini file does not exist to generate sample for baseline {iniFile}", iniFile);
                return null;
            }

            // The parser keeps the path as state, so SetPath must come before ParseIniFile, and
            // GetSections reads the result of that parse.
            IniFileParser!.SetPath(iniFile);
            IniFileParser.ParseIniFile();
            return IniFileParser.GetSections();
        }

        /// <summary>
        /// Changes the sections in place and returns the same list. For example, if a key has two
        /// expected strings that split into two pieces and one piece, it ends with three entries in
        /// their original order.
        /// </summary>
        private List<SecurityPolicySection> SplitSectionValueWithCommaSeperated(List<SecurityPolicySection> sections)
        {
            foreach (var section in sections)
            {
                foreach (var value in section.Keys.Select(key => key.Value))
                {
                    var splitValue = new List<string>();
                    // Every key's ExpectedValue must be non-null here.
                    foreach (var singleValue in value.ExpectedValue!)
                    {
                        var splitExpectValue = singleValue.SplitCommaSeperatedWithinSquareBracket();
                        splitValue.AddRange(splitExpectValue);
                    }
                    // The flattened list replaces the old one, so running this twice on the same
                    // sections splits values that were already split.
                    value.ExpectedValue = splitValue;
                }
            }

            return sections;
        }
    }
}
