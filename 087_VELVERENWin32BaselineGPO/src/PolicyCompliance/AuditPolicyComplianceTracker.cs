/*
 * Builds a BaselineReport of advanced audit policies and fills in the device's current settings.
 * The expected side comes either from a CSV baseline file or from GPO metadata entries of type
 * AdvancedAudit. ReadFromDeviceAsync runs Auditpol.exe to back up the live audit policy into a CSV
 * at the export path. It parses that file with the same routine, placing each row's value in
 * ActualValue instead of BaselineValue, and passes the resulting list to ReplaceExpectedValue on
 * the report's audit policies.
 */
using VELVEREN.Win32.BaselineGPO.Interface;
using VELVEREN.Win32.BaselineGPO.Model;
using VELVEREN.Win32.BaselineGPO.Model.Compliance;
using VELVEREN.Win32.BaselineGPO.PolicyCompliance.Extensions;
using VELVEREN.Win32.BaselineGPO.Utilities.Uem;
using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.Utilities.Wrapper.Abstract;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using TextFieldParserStandard;

namespace VELVEREN.Win32.BaselineGPO.PolicyCompliance
{
    public class AuditPolicyComplianceTracker : ComplianceTracker
    {
        private readonly ILogger<AuditPolicyComplianceTracker> logger;
        private readonly IBaselineHelper baselineHelper;

        public AuditPolicyComplianceTracker(ICompression compression,
            IHelper helper, IBaselineHelper baselineHelper,
            IFileSystemWrapper fileSystemWrapper,
            ILogger<AuditPolicyComplianceTracker> logger) : base(compression, helper, fileSystemWrapper, logger)
        {
            this.logger = logger;
            this.baselineHelper = baselineHelper;
        }

        public override Task<BaselineReport> ReadFromDeviceAsync(BaselineReport baselineReport, string exportFilePath = null)
        {
            // A device read needs an export path; without one the result is null.
            if (string.IsNullOrEmpty(exportFilePath))
            {
                return Task.FromResult<BaselineReport>(null);
            }

            // Any earlier export is deleted so the file read below comes from this run.
            if (FileSystemWrapper.IsFileExists(exportFilePath))
            {
                FileSystemWrapper.DeleteFile(exportFilePath);
            }

            var executableName = "Auditpol.exe";
            // The path is quoted so locations containing spaces reach Auditpol.exe as one
            // argument.
            var arguments = $" /backup /file:\"{exportFilePath}\"";

            // If the process helper reports failure, the report is not touched and null is
            // returned.
            if (baselineHelper.StartAuditPolProcess(executableName, arguments))
            {
                var fileContent = FileSystemWrapper.ReadAllText(exportFilePath);
                var complianceAuditPolicies = ParseCSVFileContent(fileContent, isReadingFromDevice: true);
                baselineReport.LocalGroupAuditPolicies.ReplaceExpectedValue(complianceAuditPolicies);
                return Task.FromResult(baselineReport);
            }
            return Task.FromResult<BaselineReport>(null);
        }

        public override BaselineReport ReadPoliciesFromBaseline(string policyFileLocation)
        {
            return ProcessCSVFile(policyFileLocation);
        }

        /// <summary>
        /// The session flag is unused, because audit policies are selected only by the
        /// AdvancedAudit type.
        /// </summary>
        public override BaselineReport ReadPoliciesFromMetadata(GpoResult reportMetadata, bool? activeUserSession)
        {
            var baselineReport = new BaselineReport();
            var compliantPolicies = reportMetadata.Policies
                .Where(policy => policy.PolicyType.Equals(PolicyType.AdvancedAudit));

            baselineReport.LocalGroupAuditPolicies = compliantPolicies
                .Select(auditPolicy => auditPolicy.ToLocalGroupAuditPolicy()).ToList();
            return baselineReport;
        }

        private BaselineReport ProcessCSVFile(string fileName)
        {
            if (!FileSystemWrapper.IsFileExists(fileName))
            {
                logger.LogError("CSV file does not exist to prepare the compliance report {fileName}", fileName);
                return null;
            }
            var baselineReport = new BaselineReport();
            var fileContent = FileSystemWrapper.ReadAllText(fileName);
            baselineReport.LocalGroupAuditPolicies = ParseCSVFileContent(fileContent);
            return baselineReport;
        }

        private List<LocalGroupAuditPolicy> ParseCSVFileContent(string fileContent, bool isReadingFromDevice = false)
        {
            var localGroupAuditPolicies = new List<LocalGroupAuditPolicy>();

            using (var stringReader = new StringReader(fileContent))
            {
                // The first line is consumed before the parser sees the text, so the header row is
                // never parsed as data.
                stringReader.ReadLine();
                using (var parser = new TextFieldParser(stringReader))
                {
                    parser.Delimiters = new string[] { "," };

                    while (!parser.EndOfData)
                    {
                        string[] values = parser.ReadFields();
                        // A row with fewer than seven fields aborts the whole parse with an
                        // exception.
                        if (values.Length < 7) throw new ArgumentException("Invalid csv file", nameof(fileContent));
                        // Rows whose fourth field is not a GUID are skipped silently.
                        if (Guid.TryParse(values[3], out _))
                        {
                            // Each CSV row becomes its own policy holding exactly one
                            // AuditSetting.
                            var localGroupAuditPolicy = new LocalGroupAuditPolicy();
                            localGroupAuditPolicy.AuditSettings = new List<AuditSetting>();
                            var setting = new AuditSetting
                            {
                                PolicyTarget = values[1],
                                SubCategory = values[2],
                                SubCategoryGuid = new Guid(values[3]),
                                InclusionSetting = values[4],
                                ExclusionSetting = values[5]
                            };
                            // The seventh field is stored as ActualValue for device reads and as
                            // BaselineValue for baseline reads.
                            if (isReadingFromDevice)
                                setting.ActualValue = values[6];
                            else
                                setting.BaselineValue = values[6];

                            localGroupAuditPolicy.AuditSettings.Add(setting);
                            localGroupAuditPolicies.Add(localGroupAuditPolicy);
                        }
                    }
                    return localGroupAuditPolicies;
                }
            }
        }
    }
}
