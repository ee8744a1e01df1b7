/*
 * Builds baseline compliance samples from the saved baseline statuses and writes the resulting
 * compliance status back to the status provider. The V2 entry point combines three sets of entries
 * in one payload: samples for installed baselines, entries for failed installs, and prerequisite
 * failures applied last. The older entry point returns only the sample list. Installed baselines
 * are sampled locally when every applied or failed status has a valid cached zip, and online
 * otherwise. Each baseline's zip is extracted under Baseline\Samples\<uuid>, its Metadata.json
 * drives the three compliance trackers, and ClearFolders then deletes the working folders before
 * the reports become sample entries.
 */
using VELVEREN.Win32.BaselineGPO.Interface;
using VELVEREN.Win32.BaselineGPO.Model;
using VELVEREN.Win32.BaselineGPO.Model.Compliance;
using VELVEREN.Win32.BaselineGPO.PolicyCompliance;
using VELVEREN.Win32.BaselineGPO.PolicyCompliance.Extensions;
using VELVEREN.Win32.Utilities.DownloadFileHelper;
using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.Utilities.UserInfo;
using VELVEREN.Win32.Utilities.Wrapper.Abstract;
using Core.Model;
using Core.Provider;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using VELVEREN.Win32.BaselineGPO.Model.Sample.V2;
using ComplianceStatusV2 = VELVEREN.Win32.BaselineGPO.Model.Sample.V2.ComplianceStatusV2;

namespace VELVEREN.Win32.BaselineGPO
{
    public class SampleClient : ISampleClient
    {
        private readonly IHelper helper;
        private readonly IDownloadFileHelper downloadFileHelper;
        private readonly IFileSystemWrapper fileSystemWrapper;
        /// <summary>
        /// The three trackers share one interface, so they are told apart only by field; this one
        /// receives the registry (UEM) files.
        /// </summary>
        private readonly IComplianceTracker admxComplianceTracker;
        /// <summary>
        /// This tracker receives the security template (INF) files, always with an active user
        /// session flag of true.
        /// </summary>
        private readonly IComplianceTracker securityPolicyComplianceTracker;
        /// <summary>
        /// This tracker receives the audit (CSV) files, together with an output path built from
        /// auditPoliciesCsvFile.
        /// </summary>
        private readonly IComplianceTracker auditPolicyComplianceTracker;
        private readonly IBaselineHelper baselineHelper;
        private readonly IBaselineStatusProvider baselineStatusProvider;
        private readonly IUserProvider userProvider;
        private readonly IAccessTokenProvider accessTokenProvider;
        private readonly ILogger<SampleClient> logger;
        /// <summary>
        /// A bare file name, joined to each baseline's _csv working folder and passed to the audit
        /// tracker as an extra path.
        /// </summary>
        private readonly string auditPoliciesCsvFile = "ExportedAuditPolicies.csv";

        /// <summary>
        /// The three IComplianceTracker parameters have the same type, so the caller must pass them
        /// in registry, security, audit order or each tracker will be handed the wrong file kind.
        /// </summary>
        public SampleClient(IHelper helper, IFileSystemWrapper fileSystemWrapper, IDownloadFileHelper downloadFileHelper,
            IBaselineHelper baselineHelper, IComplianceTracker admxComplianceTracker,
            IComplianceTracker securityPolicyComplianceTracker,
            IComplianceTracker auditPolicyComplianceTracker,
            IBaselineStatusProvider baselineStatusProvider,
            IUserProvider userProvider,
            IAccessTokenProvider accessTokenProvider, ILogger<SampleClient> logger)
        {
            this.helper = helper;
            this.fileSystemWrapper = fileSystemWrapper;
            this.downloadFileHelper = downloadFileHelper;
            this.admxComplianceTracker = admxComplianceTracker;
            this.securityPolicyComplianceTracker = securityPolicyComplianceTracker;
            this.auditPolicyComplianceTracker = auditPolicyComplianceTracker;
            this.baselineHelper = baselineHelper;
            this.baselineStatusProvider = baselineStatusProvider;
            this.userProvider = userProvider;
            this.accessTokenProvider = accessTokenProvider;
            this.logger = logger;
        }

        /// <summary>
        /// Reads the saved statuses once and uses that single list for every step, so installed,
        /// failed and prerequisite entries all reflect one snapshot.
        /// </summary>
        public async Task<BaselineSamplePayloadV2> GetBaselineSampleV2Async(bool activeUserSession)
        {
            var baselineSampleV2 = new BaselineSamplePayloadV2();

            var baselines = await baselineStatusProvider.GetBaselineStatusesAsync().ConfigureAwait(false);

            // ToDictionary throws ArgumentException if two saved statuses share a BaselineId, and
            // the whole V2 call then fails.
            var savedBaselinesMap = baselines.ToDictionary(x => x.BaselineId, x => x);

            // Handle installation details
            var installedBaselinesSample = await GetSamplesOfInstalledBaselinesAsync(baselines, activeUserSession).ConfigureAwait(false);
            // Installed samples go in first and failed-install entries after them, so payload
            // order follows these two calls.
            baselineSampleV2.Baselines.AddRange(installedBaselinesSample);

            // Handle failed baselines
            var failedBaselinesSample = GetSamplesOfFailedBaselines(baselines, activeUserSession);
            baselineSampleV2.Baselines.AddRange(failedBaselinesSample);

            // Runs last on purpose, so it can overwrite installation details on entries the two
            // earlier steps already added.
            IncludePrerequisiteFailures(baselineSampleV2, savedBaselinesMap, baselines);

            return baselineSampleV2;
        }

        /// <summary>
        /// Ensures the sample payload includes up-to-date prerequisite failure details by
        /// back-filling the installation detail from the saved <see cref="BaselineStatusModel.PrerequisiteFailureModel"/>
        /// and appending a failure entry for any prerequisite-failed baseline not yet in the payload.
        /// </summary>
        /// <param name="baselineSampleV2">Sample payload to update in place.</param>
        /// <param name="savedBaselinesMap">Lookup map of saved baseline statuses keyed by <see cref="System.Guid"/>.</param>
        /// <param name="savedBaselines">Full list of saved baseline statuses for the append pass.</param>
        private void IncludePrerequisiteFailures(
            BaselineSamplePayloadV2 baselineSampleV2,
            Dictionary<System.Guid, BaselineStatusModel> savedBaselinesMap,
            List<BaselineStatusModel> savedBaselines)
        {
            // First pass: for each entry already in the payload whose saved status has a
            // prerequisite failure model, the version and installation details are replaced with
            // values from that model.
            foreach (var baseline in baselineSampleV2.Baselines)
            {
                if (savedBaselinesMap.TryGetValue(baseline.Uuid, out var savedBaseline)
                    && savedBaseline.HasPrerequisiteFailures
                    && savedBaseline.PrerequisiteFailureModel != null)
                {
                    // The version comes from the prerequisite failure model, not from the sample,
                    // because it reflects the version that failed.
                    baseline.Version = savedBaseline.PrerequisiteFailureModel.BaselineVersion;
                    baseline.Installation.Status = BaselineStatusV2.FailedInstall; // V2 check, PR fail considered as failed.
                    baseline.Installation.ActiveUserSession = savedBaseline.PrerequisiteFailureModel.FailedInUserSession;
                    baseline.Installation.ErrorCode = savedBaseline.PrerequisiteFailureModel.ErrorCode;
                    baseline.Installation.ErrorMessage = savedBaseline.PrerequisiteFailureModel.ErrorMessage;
                    // Compliance is cleared because the prerequisite failure means the baseline is
                    // reported as failed, not measured.
                    baseline.Compliance = null;
                }
            }

            // Second pass selects statuses equal to Status.Failed, a different enum member from
            // the Status.FAILED_INSTALL used by GetSamplesOfFailedBaselines, with a prerequisite
            // failure model present.
            var unreportedFailures = savedBaselines
                .Where(x => x.Status == Status.Failed && x.HasPrerequisiteFailures && x.PrerequisiteFailureModel != null);

            foreach (var prerequisiteBaseline in unreportedFailures)
            {
                // Entries added here carry installation detail only, with no Compliance, and take
                // Version from the status's BaselineVersion rather than from the failure model.
                baselineSampleV2.Baselines.Add(new BaselineSampleV2
                {
                    Uuid = prerequisiteBaseline.BaselineId,
                    Version = prerequisiteBaseline.BaselineVersion,
                    Installation = new BaselineInstallationDetail
                    {
                        Status = BaselineStatusV2.FailedInstall, // V2 check, PR fail considered as failed.
                        ActiveUserSession = prerequisiteBaseline.PrerequisiteFailureModel.FailedInUserSession,
                        ErrorCode = prerequisiteBaseline.PrerequisiteFailureModel.ErrorCode,
                        ErrorMessage = prerequisiteBaseline.PrerequisiteFailureModel.ErrorMessage,
                    }
                });
            }
        }

        /// <summary>
        /// Returns null in two cases: when no baseline is installed, and when sampling fails.
        /// Callers must handle null, not just an empty list.
        /// </summary>
        public async Task<BaselineSamplePayload> GetBaselineSampleAsync()
        {
            // Only CONFIRMED_INSTALL and InstalledInUserSession statuses come back from this call,
            // so machine-session installs are not sampled on this path.
            var appliedBaselines = await GetAppliedBaselinesAsync().ConfigureAwait(false);
            if (appliedBaselines == null || appliedBaselines.Count == 0)
            {
                logger.LogInformation("Baseline does not exist for the sample collection");
                return null;
            }

            // Always passes true for the active user session, so the registry tracker and the
            // saved ComplianceCheckedInUserSession both treat this run as being in a user session.
            var baselineSamplePayload = CanBuildSampleWithLocalBaseline(appliedBaselines)
                ? await GetBaselineSampleOfflineAsync(appliedBaselines, true)
                : await GetBaselineSampleOnlineAsync(appliedBaselines, true);
            if (baselineSamplePayload == null)
            {
                logger.LogError("Failed to retrieve the Baseline samples");
                return null;
            }

            // Only the sample list is copied over; the two lists of baselines that produced no
            // sample are dropped on this path.
            return new BaselineSamplePayload
            {
                Baselines = baselineSamplePayload.Baselines,
            };
        }

        /// <summary>
        /// Determines whether all applied baseline entries can be sourced from the
        /// local baseline zip package instead of requesting baseline payload online.
        /// </summary>
        /// <param name="baselines">Applied baselines that must be checked.</param>
        /// <returns>
        /// True when every baseline in the given list has a valid local baseline zip; otherwise false.
        /// </returns>
        private bool CanBuildSampleWithLocalBaseline(List<BaselineStatusModel> baselines)
        {
            // Only statuses in the applied-and-failed set are checked, and other statuses are
            // ignored. An empty list, or one with no matching status, returns true.
            var validStatuses = baselineHelper.GetAppliedAndFailedStatuses();

            // Stops at the first invalid zip. For example, with three applied baselines where the
            // second zip is invalid, the third is never checked and false comes back.
            foreach (var baseline in baselines.Where(b => validStatuses.Contains(b.Status)))
            {
                if (!baselineHelper.IsBaselineZipValid(baseline))
                {
                    return false;
                }
            }

            return true;
        }


        /// <summary>
        /// Builds the sample payload using the baselines already downloaded on the device.
        /// Extracts the cached baseline zips, merges policies into a report and stores compliance metadata.
        /// </summary>
        /// <param name="baselines">Applied baselines that were operated upon</param>
        /// <param name="hasActiveUserSession">if device has active user session</param>
        /// <returns>Compliance sample payload generated from baselines persisted on the device.</returns>
        private async Task<BaselineSampleV2Payload> GetBaselineSampleOfflineAsync(List<BaselineStatusModel> baselines, bool hasActiveUserSession)
        {
            var baselineReports = new List<BaselineReport>();
            BaselineSampleV2Payload baselineSampleV2Payload;
            try
            {
                // Both folders sit under the agent binary path; Samples holds one working folder
                // per baseline UUID plus its _UEM, _inf and _csv siblings.
                var targetFolder = Path.Combine(helper.AgentBinaryPath, "Baseline");
                var sampleFolder = Path.Combine(targetFolder, "Samples");
                // Creates the Samples parent up front so that each per-baseline CreateDirectory
                // below has an existing parent.
                if (!fileSystemWrapper.IsDirectoryExists(sampleFolder))
                {
                    fileSystemWrapper.CreateDirectory(sampleFolder);
                }

                foreach (var baseline in baselines)
                {
                    // The cached zip is expected at Baseline\BaselineZip\<uuid>.zip;
                    // CanBuildSampleWithLocalBaseline is what checked it beforehand.
                    var zipBaselineZip = Path.Combine(targetFolder, "BaselineZip", baseline.BaselineId + ".zip");
                    var sample = Path.Combine(sampleFolder, baseline.BaselineId.ToString());

                    // Built from the saved status so the shared metadata step can be reused. In
                    // the shown code, that step reads only BaselineUuid from it.
                    var payloadResult = new PayloadResult
                    {
                        BaselineUuid = baseline.BaselineId,
                        Id = new IdValue { Value = baseline.Id },
                        BaselineAppliedStatus = false,
                        BaselineTemplateType = baseline.BaselineType,
                        Name = baseline.BaselineName,
                        ReapplyStatus = true,
                        BlobHashAlgorithm = baseline.HashType,
                        BlobHash = baseline.BaselineHash,
                        LastAppliedDate = baseline.LastAppliedDate,
                        Version = baseline.BaselineVersion,
                    };

                    // Starts with empty policy lists and null ReportMetadata so the trackers'
                    // results can be appended or merged into it.
                    var baselineReport = new BaselineReport
                    {
                        BaselineUuid = baseline.BaselineId,
                        Id = baseline.Id,
                        LocalGroupRegistryPolicies = new List<LocalGroupRegistryPolicy>(),
                        LocalGroupAuditPolicies = new List<LocalGroupAuditPolicy>(),
                        LocalGroupSecurityPolicy = new LocalGroupSecurityPolicy
                        {
                            Sections = new List<SecurityPolicySection>()
                        },
                        ReportMetadata = null
                    };

                    // A leftover folder from an earlier run is deleted first, so extraction starts
                    // from an empty folder holding only the copied zip.
                    if (fileSystemWrapper.IsDirectoryExists(sample))
                    {
                        fileSystemWrapper.DeleteDirectory(sample, true);
                    }

                    fileSystemWrapper.CreateDirectory(sample);
                    // The copy overwrites any existing file, and the cached zip in BaselineZip
                    // stays in place for later runs.
                    fileSystemWrapper.CopyFile(zipBaselineZip, Path.Combine(sample, baseline.BaselineId + ".zip"), true);

                    // One extraction failure abandons the local path for the whole list. Reports
                    // already built here are discarded, and the online path is used for every
                    // baseline instead.
                    if (!ExtractZipFile(sample))
                    {
                        logger.LogDebug("Failed to extract the zip file ");
                        ClearFolders(targetFolder, payloadResult.BaselineUuid.ToString());
                        // The online result is returned as is. That path saves compliance status
                        // itself, so the save below is not repeated.
                        return await GetBaselineSampleOnlineAsync(baselines, hasActiveUserSession);
                    }


                    // Returns null when any tracker fails; the baseline is then left out of the
                    // reports rather than failing the run.
                    baselineReport = await UpdateBaselineReportFromMetadataAsync(baselineReport, sample, targetFolder, payloadResult, hasActiveUserSession).ConfigureAwait(false);
                    // Working folders are removed after every baseline, whether or not a report
                    // was produced.
                    ClearFolders(targetFolder, payloadResult.BaselineUuid.ToString());

                    if (baselineReport != null)
                    {
                        baselineReports.Add(baselineReport);
                    }
                }
                // Baselines that produced no sample are sorted here into the two lists used later
                // by GetSamplesOfInstalledBaselinesAsync.
                baselineSampleV2Payload = await CreateBaselineSamplePayloadFromBaselineReportsAsync(baselineReports, hasActiveUserSession).ConfigureAwait(false);

                // Compliance is saved only for statuses whose UUID has a sample in the payload.
                await SaveComplianceStatusAsync(baselines, baselineSampleV2Payload, hasActiveUserSession).ConfigureAwait(false);

            }
            catch (Exception ex)
            {
                // Any exception, including one from saving status, turns the whole local result
                // into null.
                logger.LogError(ex, "Failed to retrieve the Baseline samples");
                return null;
            }
            return baselineSampleV2Payload;
        }
        /// <summary>
        /// Fetches baseline entities from one of two sources, keeps only those matching an applied
        /// baseline, and builds reports by downloading each blob.
        /// </summary>
        private async Task<BaselineSampleV2Payload> GetBaselineSampleOnlineAsync(List<BaselineStatusModel> appliedBaselines, bool hasActiveUserSession)
        {
            var baselineReports = new List<BaselineReport>();
            BaselineSampleV2Payload baselineSampleV2Payload;
            try
            {
                logger.LogDebug("Attempting to query baseline payload to compute sample.");

                Baselines baselines;
                if (await baselineHelper.IsBaselineDeliveryViaDsmSupported().ConfigureAwait(false))
                {
                    // We deliberately do not filter baselines by MDMOwnership here.
                    // Rationale:
                    // - BaselinesChangeNotifier explicitly includes HoldDsm baselines in the notify/apply path (see HoldDsm handling
                    //   in ShouldNotifyDelta, ProcessBaselinesAsync, and downloaded-baselines calculation).
                    // - BaselineHelper.SyncBaselineFromBaselineServiceAsync also includes HoldDsm when calculating
                    //   baselinesToDownload and when persisting the desired baselines.
                    // Therefore, if HoldDsm baselines are applied/enqueued, compliance samples must still include/report them.
                    var userSid = await userProvider.GetUserUuidAsync().ConfigureAwait(false);
                    // Null here means no cached desired state for the user and ends sampling with
                    // null. An empty list is not treated the same way and continues with an empty
                    // request.
                    var desiredBaselineUUIDs = await baselineHelper.GetDesiredBaselineUuidsForUserAsync(userSid).ConfigureAwait(false);
                    if (desiredBaselineUUIDs == null)
                    {
                        logger.LogError("No cached desired baseline state found for user. Exiting sample collection");
                        return null;
                    }

                    // If the token provider returns null, the request is sent with a null
                    // AccessToken rather than failing here.
                    var baselineMetadataRequest = new BaselineMetadataRequest
                    {
                        BaselineUuids = desiredBaselineUUIDs,
                        AccessToken = (await accessTokenProvider.GetTokenAsync().ConfigureAwait(false))?.Token
                    };
                    var payload = await baselineHelper.GetBaselineMetadataAsync(baselineMetadataRequest).ConfigureAwait(false);
                    if (payload == null)
                    {
                        logger.LogError("Error on fetching online metadata for sample collection. Exiting.");
                        return null;
                    }

                    // Entries mapped from metadata carry no Id, so GetBaselineReportAsync gives
                    // their reports an Id of 0. An empty BlobUri string becomes null instead of
                    // going through Uri parsing.
                    var results = payload.Select(m => new PayloadResult
                    {
                        BaselineUuid = m.BaselineUUID,
                        Name = m.Name,
                        Version = m.Version,
                        BlobUri = string.IsNullOrEmpty(m.BlobUri) ? null : new Uri(m.BlobUri),
                        BlobHash = m.BlobHash,
                        BlobHashAlgorithm = m.BlobHashAlgorithm,
                        BaselineTemplateType = m.BaselineTemplateType,
                        CreatedOn = m.CreatedOn,
                    }).ToList();

                    baselines = new Baselines
                    {
                        BaselineEntities = results,
                    };
                }
                else
                {
                    // Used when the first source is not supported; a null result or null entity
                    // list ends sampling with null.
                    baselines = await baselineHelper.GetBaselinePayloadAsync().ConfigureAwait(false);

                    // Check if baseline does not exist
                    if (baselines?.BaselineEntities == null)
                    {
                        logger.LogInformation("Baseline does not exist for the sample collection");
                        return null;
                    }

                    // Runs before any report is built, with both the applied statuses and the
                    // fetched entities.
                    await baselineHelper
                        .UpdateBaselineHashAndIdAsync(appliedBaselines, baselines.BaselineEntities)
                        .ConfigureAwait(false);
                }

                // Entities not matching an applied baseline are skipped, and an applied baseline
                // with no entity gets no report.
                foreach (var payloadResult in baselines.BaselineEntities)
                {
                    if (appliedBaselines.Any(appliedBaseline => appliedBaseline.BaselineId.Equals(payloadResult.BaselineUuid)))
                    {
                        var baselineReport = await GetBaselineReportAsync(payloadResult, hasActiveUserSession).ConfigureAwait(false);
                        if (baselineReport != null)
                        {
                            baselineReports.Add(baselineReport);
                        }
                    }
                }

                // Same tail as the local path, so both produce the same payload shape and save
                // compliance in the same way.
                baselineSampleV2Payload = await CreateBaselineSamplePayloadFromBaselineReportsAsync(baselineReports, hasActiveUserSession).ConfigureAwait(false);
                await SaveComplianceStatusAsync(appliedBaselines, baselineSampleV2Payload, hasActiveUserSession).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to retrieve the Baseline samples");
                return null;
            }

            return baselineSampleV2Payload;
        }

        /// <summary>
        /// Returns null on any step failure or exception, which tells the caller to skip this
        /// baseline.
        /// </summary>
        private async Task<BaselineReport> GetBaselineReportAsync(
            PayloadResult baselineResponse, bool hasActiveUserSession)
        {
            // Id falls back to 0 when the entity has no Id, as with entries mapped from metadata.
            var baselineReport = new BaselineReport
            {
                BaselineUuid = baselineResponse.BaselineUuid,
                Id = baselineResponse.Id?.Value ?? 0,
                LocalGroupRegistryPolicies = new List<LocalGroupRegistryPolicy>(),
                LocalGroupAuditPolicies = new List<LocalGroupAuditPolicy>(),
                LocalGroupSecurityPolicy = new LocalGroupSecurityPolicy
                {
                    Sections = new List<SecurityPolicySection>()
                },
                ReportMetadata = null
            };

            try
            {
                var baselineFolder = Path.Combine(helper.AgentBinaryPath, "Baseline");
                // This is the same Samples\<uuid> folder the local path uses, so the two paths
                // never work on one baseline at the same time within a call.
                var targetFolder = Path.Combine(baselineFolder, "Samples", baselineResponse.BaselineUuid.ToString());
                logger.LogDebug("Target folder to download the baseline is {targetFolder}", targetFolder);

                logger.LogDebug("Create the folder {targetFolder} if does not exist", targetFolder);
                // CreateFolder returns true when the folder already exists, so stale contents from
                // an earlier run are not cleared on this path.
                if (!CreateFolder(baselineResponse, targetFolder))
                {
                    return null;
                }

                if (!DownloadBlob(baselineResponse, targetFolder))
                {
                    return null;
                }

                // Receives both the baseline root and the working folder once the download has
                // succeeded and before extraction.
                baselineHelper.CopyZipFile(baselineResponse, baselineFolder, targetFolder);

                // Extract the downloaded blob file, unzip it and return the same files
                if (!ExtractZipFile(targetFolder))
                {
                    return null;
                }

                // The report returned here may be null if a tracker failed; folders are cleared
                // either way.
                baselineReport = await UpdateBaselineReportFromMetadataAsync(baselineReport, targetFolder, baselineFolder, baselineResponse, hasActiveUserSession).ConfigureAwait(false);
                ClearFolders(baselineFolder, baselineResponse.BaselineUuid.ToString());
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error occurred while generating baseline sample report");
                return null;
            }

            return baselineReport;
        }


        /// <summary>
        /// Reads Metadata.json from the extracted folder and routes each listed file to its tracker
        /// by type. Returns null if any tracker fails, otherwise the same report object, now filled
        /// in.
        /// </summary>
        private async Task<BaselineReport> UpdateBaselineReportFromMetadataAsync(BaselineReport baselineReport,
            string targetFolder, string baselineFolder, PayloadResult baselineResponse, bool? hasActiveUserSession = true)
        {
            // These sibling folder names must match the ones ClearFolders deletes, or working
            // files will be left behind.
            var uemTargetFolder = Path.Combine(baselineFolder, "Samples", baselineResponse.BaselineUuid + "_UEM");
            var infTargetFolder = Path.Combine(baselineFolder, "Samples", baselineResponse.BaselineUuid + "_inf");
            var csvTargetFolder = Path.Combine(baselineFolder, "Samples", baselineResponse.BaselineUuid + "_csv");

            // Without a metadata file the report is returned unchanged, with empty lists and null
            // ReportMetadata. That null marks the baseline as lacking customizations when it
            // yields no sample.
            if (baselineHelper.ContainsMetadataFile(targetFolder))
            {
                var baselineMetadata =
                    JsonConvert.DeserializeObject<List<Metadata>>(
                        fileSystemWrapper.ReadAllText(Path.Combine(targetFolder, "Metadata.json")));

                // Only the first REPORTMETADATA entry is used; its file is deserialized into
                // GpoResult and given to every tracker call below.
                var reportMetadata =
                    baselineMetadata.FirstOrDefault(metaData =>
                        metaData.Type.Equals(GPOFileType.REPORTMETADATA));

                if (reportMetadata != null)
                {
                    logger.LogDebug("Report Metadata exist");
                    var metadataFile = Path.Combine(targetFolder, reportMetadata.Name);
                    baselineReport.ReportMetadata = DeserializeReportMetadata(metadataFile);
                }

                // Each flag records whether that file type has been processed, so the guards below
                // can skip repeats of it.
                var isAdmxMetadataProcessed = false;
                var isSecurityMetadataProcessed = false;
                var isAuditMetadataProcessed = false;
                foreach (var metadata in baselineMetadata)
                {
                    switch (metadata.Type)
                    {
                        case GPOFileType.UEM:
                            logger.LogDebug("Uem file exists");
                            // A repeat entry is skipped only when report metadata exists and this
                            // type was already processed. With report metadata, a second UEM entry
                            // is ignored; without it, every UEM entry is processed and appended.
                            if (reportMetadata is not null & isAdmxMetadataProcessed)
                            {
                                logger.LogDebug("Registry report metadata is already processed.");
                                break;
                            }
                            
                            baselineHelper.CreateFolderForGPOFileType(targetFolder, uemTargetFolder, metadata.Name);

                            // Extract and process the registry file for possible noncompliance report
                            var uemReport = await admxComplianceTracker
                                .ProcessLocalGroupPoliciesAsync(Path.Combine(uemTargetFolder, metadata.Name), baselineReport.ReportMetadata, hasActiveUserSession: hasActiveUserSession).ConfigureAwait(false);
                            if (uemReport == null)
                            {
                                logger.LogError("Failed in processing the registry policies");
                                // One failing file type voids the whole report, including policies
                                // already gathered from other types.
                                return null;
                            }

                            // Registry results are appended, while security and audit results
                            // below are merged through extension methods.
                            baselineReport.LocalGroupRegistryPolicies.AddRange(uemReport.LocalGroupRegistryPolicies);
                            isAdmxMetadataProcessed = true;
                            break;
                        case GPOFileType.INF:
                            logger.LogDebug("INf file exists");
                            if (reportMetadata is not null & isSecurityMetadataProcessed)
                            {
                                logger.LogDebug("Security report metadata is already processed.");
                                break;
                            }

                            baselineHelper.CreateFolderForGPOFileType(targetFolder, infTargetFolder, metadata.Name);

                            // Extract and process the security policy file for possible noncompliance report
                            var infReport = await securityPolicyComplianceTracker
                                .ProcessLocalGroupPoliciesAsync(Path.Combine(infTargetFolder, metadata.Name), baselineReport.ReportMetadata, hasActiveUserSession: true).ConfigureAwait(false);
                            if (infReport == null)
                            {
                                logger.LogError("Failed in processing the security policies");
                                return null;
                            }

                            // Merged section by section into the existing list, so policies from
                            // several INF entries are combined.
                            baselineReport.LocalGroupSecurityPolicy.Sections.MergeSecurityPolicies(infReport.LocalGroupSecurityPolicy
                                .Sections);
                            isSecurityMetadataProcessed = true;
                            break;
                        case GPOFileType.CSV:
                            logger.LogDebug("CSV file exists");
                            if (reportMetadata is not null & isAuditMetadataProcessed)
                            {
                                logger.LogDebug("Audit report metadata is already processed.");
                                break;
                            }

                            baselineHelper.CreateFolderForGPOFileType(targetFolder, csvTargetFolder, metadata.Name);

                            // Extract and process the audit policy file for possible noncompliance report
                            var csvReport = await auditPolicyComplianceTracker
                                    .ProcessLocalGroupPoliciesAsync(Path.Combine(csvTargetFolder, metadata.Name), baselineReport.ReportMetadata, Path.Combine(csvTargetFolder, auditPoliciesCsvFile), hasActiveUserSession: true)
                                    .ConfigureAwait(false);
                            if (csvReport == null)
                            {
                                logger.LogError("Failed in processing the audit policies");
                                return null;
                            }

                            baselineReport.LocalGroupAuditPolicies.MergeAuditPolicies(csvReport.LocalGroupAuditPolicies);
                            isAuditMetadataProcessed = true;
                            break;
                    }
                }
            }
            return baselineReport;
        }

        /// <summary>
        /// Throws if BlobUri is null, which GetBaselineReportAsync's catch turns into a null
        /// report; otherwise the helper's boolean result is returned.
        /// </summary>
        private bool DownloadBlob(PayloadResult payloadResult, string targetFolder)
        {
            return downloadFileHelper.DownloadFileFromBlobUrl(payloadResult.BlobUri.ToString(), targetFolder, false);
        }

        /// <summary>
        /// Returns true when the folder already exists or was created; a creation exception is
        /// logged and reported as false.
        /// </summary>
        private bool CreateFolder(PayloadResult response, string targetFolder)
        {
            if (!fileSystemWrapper.IsDirectoryExists(targetFolder))
            {
                try
                {
                    // Create a new target folder to download the blob file
                    fileSystemWrapper.CreateDirectory(targetFolder);
                }
                catch (Exception ex)
                {
                    logger.LogError(ex, "Failed to create folder {targetFolder} for baseline {name}",
                        targetFolder, response.Name);
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Turns any unzip exception into false so both sampling paths can branch without their own
        /// try blocks.
        /// </summary>
        private bool ExtractZipFile(string targetFolder)
        {
            try
            {
                logger.LogDebug("Start extracting the zip file downloaded");
                baselineHelper.UnZipFile(targetFolder);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to extract the blob file");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Desrialize report metadata file content to get algorithm for hash calculation and policies
        /// </summary>
        /// <param name="reportMetadataFile"></param>
        /// <returns></returns>
        private GpoResult DeserializeReportMetadata(string reportMetadataFile)
        {
            return JsonConvert.DeserializeObject<GpoResult>(fileSystemWrapper.ReadAllText(reportMetadataFile));
        }

        /// <summary>
        /// Get the previously applied baselines, and return the ones installed on the device or in the user session
        /// </summary>
        /// <returns>Installed baselines</returns>
        private async Task<List<BaselineStatusModel>> GetAppliedBaselinesAsync()
        {
            var baselines = await baselineStatusProvider.GetBaselineStatusesAsync().ConfigureAwait(false);

            logger.LogDebug("Applied Baselines are fetched from litedb");
            if (baselines != null)
            {
                foreach (var baseline in baselines)
                {
                    logger.LogDebug("BaselineId : {BaselineId}, Name : {Name}, Status : {Status} LastAppliedDate : {LastAppliedDate} ",
                        baseline.BaselineId, baseline.BaselineName, baseline.Status, baseline.LastAppliedDate);
                }
            }

            // Machine-session installs are not included here, unlike the V2 filter in
            // GetSamplesOfInstalledBaselinesAsync.
            return baselines != null ? baselines.Where(baseline =>
                baseline.Status == Status.CONFIRMED_INSTALL || baseline.Status == Status.InstalledInUserSession).ToList()
                : new List<BaselineStatusModel>();
        }

        /// <summary>
        /// Deletes the working folder and its _UEM, _inf and _csv siblings for one UUID, skipping
        /// any that do not exist; the cached BaselineZip file is left untouched.
        /// </summary>
        private void ClearFolders(string baselineFolder, string baselineUuid)
        {
            var samplesFolder = Path.Combine(baselineFolder, "Samples", baselineUuid);
            var uemFolder = Path.Combine(baselineFolder, "Samples", baselineUuid + "_UEM");
            var infFolder = Path.Combine(baselineFolder, "Samples", baselineUuid + "_inf");
            var csvFolder = Path.Combine(baselineFolder, "Samples", baselineUuid + "_csv");

            if (fileSystemWrapper.IsDirectoryExists(samplesFolder))
            {
                fileSystemWrapper.DeleteDirectory(samplesFolder, true);
            }

            if (fileSystemWrapper.IsDirectoryExists(uemFolder))
            {
                fileSystemWrapper.DeleteDirectory(uemFolder, true);
            }

            if (fileSystemWrapper.IsDirectoryExists(infFolder))
            {
                fileSystemWrapper.DeleteDirectory(infFolder, true);
            }

            if (fileSystemWrapper.IsDirectoryExists(csvFolder))
            {
                fileSystemWrapper.DeleteDirectory(csvFolder, true);
            }
        }

        /// <summary>
        /// Updates the passed status objects in place and saves each one. Statuses with no matching
        /// sample keep their earlier compliance values.
        /// </summary>
        private async Task SaveComplianceStatusAsync(List<BaselineStatusModel> baselineStatuses, BaselineSampleV2Payload baselineSamplePayload, bool hasActiveUserSession)
        {
            // Null Baselines means no report produced a sample, so nothing is saved.
            if (baselineSamplePayload.Baselines == null)
            {
                return;
            }

            foreach (var baselineStatus in baselineStatuses)
            {
                // The first sample with the same UUID is used; for example, a level of 92 is saved
                // as Intermediate.
                var baselineSample = baselineSamplePayload.Baselines.FirstOrDefault(baseline =>
                    baseline.Uuid.Equals(baselineStatus.BaselineId));

                if (baselineSample == null)
                {
                    logger.LogDebug("Baseline sample is empty for the baseline : {uuid}.", baselineStatus.BaselineId.ToString());
                    continue;
                }

                baselineStatus.ComplianceStatus = MapComplianceLevelToComplianceStatus(baselineSample.ComplianceLevel);
                baselineStatus.ComplianceCheckedInUserSession = hasActiveUserSession;

                await baselineStatusProvider.SaveBaselineStatusAsync(baselineStatus).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Maps the compliance percentage level to the <see cref="ComplianceStatus"/> enum value.
        /// 100% → Compliant, 85-99% → Intermediate, below 85% → NonCompliant.
        /// </summary>
        /// <param name="complianceLevel">Compliance percentage level (0-100).</param>
        /// <returns>The corresponding <see cref="ComplianceStatus"/> value.</returns>
        /// <summary>
        /// V2 knows one installed state, so the session-specific installed statuses report as
        /// ConfirmedInstall; the others share their numbers with <see cref="BaselineStatusV2"/>.
        /// </summary>
        private static BaselineStatusV2 ToBaselineStatusV2(Status status)
        {
            // Any other member is cast by its underlying number, so a Status whose number has no
            // BaselineStatusV2 member gives an unnamed enum value rather than an error.
            return status == Status.InstalledInUserSession || status == Status.InstalledInMachineSession ? BaselineStatusV2.ConfirmedInstall : (BaselineStatusV2)status;
        }

        private ComplianceStatus MapComplianceLevelToComplianceStatus(int complianceLevel)
        {
            // Both bounds matter here: 85 to 99 maps to Intermediate, anything below 85 (including
            // negative values) maps to NonCompliant, and 100 or more falls through to Compliant.
            // For example, 92 gives Intermediate, 84 gives NonCompliant and 100 gives Compliant.
            if (complianceLevel >= 85 && complianceLevel < 100) return ComplianceStatus.Intermediate;
            if (complianceLevel < 85) return ComplianceStatus.NonCompliant;
            return ComplianceStatus.Compliant;
        }

        /// <summary>
        /// Returns a list for all outcomes: empty when nothing is installed or sampling fails,
        /// otherwise samples with compliance plus installation-only entries.
        /// </summary>
        private async Task<List<BaselineSampleV2>> GetSamplesOfInstalledBaselinesAsync(List<BaselineStatusModel> baselines, bool activeUserSession)
        {
            var baselineSampleV2 = new List<BaselineSampleV2>();

            // Includes InstalledInMachineSession, which the older GetAppliedBaselinesAsync filter
            // leaves out.
            var acceptableBaselineStatuses = new List<Status>(){ Status.CONFIRMED_INSTALL, Status.InstalledInUserSession, Status.InstalledInMachineSession };
            var savedBaselines = baselines.Where(x => acceptableBaselineStatuses.Contains(x.Status)).ToList();
            if (savedBaselines == null || !savedBaselines.Any())
            {
                logger.LogInformation("Installed Baselines does not exist for v2 the sample collection");
                return baselineSampleV2;
            }

            var baselineSamplePayloadV2Offline = new BaselineSampleV2Payload();
            // Checks the full status list, not just installed ones, so a failed baseline with an
            // invalid cached zip sends every installed baseline online.
            if (CanBuildSampleWithLocalBaseline(baselines))
            {
                baselineSamplePayloadV2Offline = await GetBaselineSampleOfflineAsync(savedBaselines, activeUserSession).ConfigureAwait(false);
            }
            else
            {
                baselineSamplePayloadV2Offline = await GetBaselineSampleOnlineAsync(savedBaselines, activeUserSession).ConfigureAwait(false);
            }
            // On null, installed baselines are missing from the V2 payload entirely; only failed
            // and prerequisite entries remain.
            if (baselineSamplePayloadV2Offline == null)
            {
                logger.LogWarning("Online baseline payload failed. Returning without installed baseline samples.");
                return baselineSampleV2;
            }

            if (baselineSamplePayloadV2Offline?.Baselines != null)
            {
                foreach (var baselineSample in baselineSamplePayloadV2Offline.Baselines)
                {
                    // Computed from the level with the same thresholds used when saving status, so
                    // the reported and saved compliance agree.
                    var status = MapComplianceLevelToComplianceStatus(baselineSample.ComplianceLevel);
                    baselineSampleV2.Add(new BaselineSampleV2
                    {
                        Uuid = baselineSample.Uuid,
                        Version = baselineSample.Version.Value,
                        Installation = new BaselineInstallationDetail
                        {
                            Status = ToBaselineStatusV2(baselineSample.Status),
                            ActiveUserSession = baselineSample.InstalledInUserSession,
                            ErrorCode = baselineSample.ErrorCode,
                            ErrorMessage = baselineSample.ErrorMessage
                        },
                        Compliance = new BaselineComplianceDetail
                        {
                            TotalPolicyCount = baselineSample.PolicyCount,
                            CompliantPolicyCount = baselineSample.CompliantPolicyCount,
                            Level = baselineSample.ComplianceLevel,
                            Status = (ComplianceStatusV2)status,
                            ActiveUserSession = baselineSample.ComplianceCheckedInUserSession,
                            NonCompliantPolicies = baselineSample.NonCompliantPolicies?.Select(s => s.Uuid).ToList()
                        },
                    });
                }
            }

            // Collects baselines that were processed but gave no sample, so they are still
            // reported with installation detail and no Compliance.
            var baselinesWithoutCompliance = new List<Guid>();

            // Both lists are non-null here, because every non-null payload from either path comes
            // from CreateBaselineSamplePayloadFromBaselineReportsAsync.
            if (baselineSamplePayloadV2Offline.LgpoBaselinesWithoutCustomizations.Any())
            {
                logger.LogDebug("LgpoBaselinesWithoutCustomizations contains {Count} items. Uuids: {Uuids}",
                    baselineSamplePayloadV2Offline.LgpoBaselinesWithoutCustomizations.Count,
                    string.Join(", ", baselineSamplePayloadV2Offline.LgpoBaselinesWithoutCustomizations));
                baselinesWithoutCompliance.AddRange(baselineSamplePayloadV2Offline.LgpoBaselinesWithoutCustomizations);
            }
            if (baselineSamplePayloadV2Offline.BaselinesWithOnlyUserPolicies.Any())
            {
                logger.LogDebug("BaselinesWithOnlyUserPolicies contains {Count} items. Uuids: {Uuids}",
                    baselineSamplePayloadV2Offline.BaselinesWithOnlyUserPolicies.Count,
                    string.Join(", ", baselineSamplePayloadV2Offline.BaselinesWithOnlyUserPolicies));
                baselinesWithoutCompliance.AddRange(baselineSamplePayloadV2Offline.BaselinesWithOnlyUserPolicies);
            }
            if (baselinesWithoutCompliance.Any())
            {
                // Only installed saved statuses are matched. A baseline whose report was dropped
                // after a tracker failure is in neither list and is not reported at all.
                var savedBaselineswithoutCompliance = savedBaselines.Where(x => baselinesWithoutCompliance.Contains(x.BaselineId));
                foreach (var baseline in savedBaselineswithoutCompliance)
                {
                    baselineSampleV2.Add(new BaselineSampleV2
                    {
                        Uuid = baseline.BaselineId,
                        Version = baseline.BaselineVersion,
                        Installation = new BaselineInstallationDetail
                        {
                            Status = ToBaselineStatusV2(baseline.Status),
                            ActiveUserSession = baseline.InstalledInUserSession.GetValueOrDefault(activeUserSession),
                            ErrorCode = (int)baseline.ErrorCode,
                            ErrorMessage = baseline.ErrorMessage
                        },
                    });
                }
            }
            return baselineSampleV2;
        }

        /// <summary>
        /// Selects Status.FAILED_INSTALL only and reports installation detail without Compliance,
        /// using the same session fallback as the installed-only entries.
        /// </summary>
        private List<BaselineSampleV2> GetSamplesOfFailedBaselines(List<BaselineStatusModel> baselines, bool activeUserSession)
        {
            var baselinesSampleToReport = new List<BaselineSampleV2>();
            var failedBaselines = baselines.Where(x => x.Status == Status.FAILED_INSTALL).ToList();
            foreach (var failedBaseline in failedBaselines)
            {
                    baselinesSampleToReport.Add(new BaselineSampleV2
                    {
                        Uuid = failedBaseline.BaselineId,
                        Version = failedBaseline.BaselineVersion,
                        Installation = new BaselineInstallationDetail
                        {
                            Status = ToBaselineStatusV2(failedBaseline.Status),
                            ActiveUserSession = failedBaseline.InstalledInUserSession.GetValueOrDefault(activeUserSession),
                            ErrorCode = (int)failedBaseline.ErrorCode,
                            ErrorMessage = failedBaseline.ErrorMessage
                        },
                    });
            }

            return baselinesSampleToReport;
        }


        /// <summary>
        /// Converts each report into a sample. Reports that yield none are sorted into two lists
        /// for later installation-only reporting.
        /// </summary>
        private async Task<BaselineSampleV2Payload> CreateBaselineSamplePayloadFromBaselineReportsAsync(List<BaselineReport> baselineReports, bool hasActiveUserSession)
        {
            var lgpoBaselinesWithoutCustomizations = new List<Guid>();
            var baselinesWithOnlyUserPolicies = new List<Guid>();
            var baselinesSample = new List<BaselineSample>();

            foreach (var baselineReport in baselineReports)
            {
                // A null result means the report gave no sample, and the branches below decide
                // which list, if any, records it.
                var baselinesSampleToReport = await baselineReport.ToSamplePayloadAsync(baselineStatusProvider, logger).ConfigureAwait(false);
                if (baselinesSampleToReport != null)
                {
                    // The session flag is stamped on each sample here, after conversion, so it
                    // reflects this run.
                    baselinesSampleToReport.ComplianceCheckedInUserSession = hasActiveUserSession;
                    baselinesSample.Add(baselinesSampleToReport);
                }
                else
                {
                    // No report metadata marks a baseline without customizations, whatever the
                    // session state.
                    if (baselineReport.ReportMetadata == null)
                    {
                        lgpoBaselinesWithoutCustomizations.Add(baselineReport.BaselineUuid);
                    }
                    else if (!hasActiveUserSession)
                    {
                        // Added when no policy has Class "Machine" or when Policies is null, since
                        // the null-conditional result falls back to true.
                        if (!baselineReport.ReportMetadata?.Policies?.Any(p => p.Class == "Machine") ?? true)
                        {
                            baselinesWithOnlyUserPolicies.Add(baselineReport.BaselineUuid);
                        }
                    }
                }
            }

            return new BaselineSampleV2Payload
            {
                Baselines = baselinesSample.Count == 0 ? null : baselinesSample,
                LgpoBaselinesWithoutCustomizations = lgpoBaselinesWithoutCustomizations,
                BaselinesWithOnlyUserPolicies = baselinesWithOnlyUserPolicies,
            };
        }
    }
}
