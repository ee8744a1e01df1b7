/*
 * Runs provisioning jobs from server payloads and from the stored job queue, moving each job
 * through states such as Started, Executed, Deferred, CondNotPresent, Failed and Successful.
 * ProcessCommandAsync and ProcessQueuedCommandsAsync both load a job into the shared
 * provisionJobModel field and hand it to ProcessCommandInternalAsync. That method checks
 * pre-conditions, runs detached downloads, checks intermediate post-conditions and then runs each
 * product through a handler from the factory. Every job save goes through
 * CreateLogFileAndSaveProvisionJobAsync, which moves the job's Logs text into a per-job file
 * before storing the record. Files-and-actions products get their own stored records, which
 * UnInstallAllFilesAndActionsAsync later reads back.
 */
using LanvaRen.UEM.Microsoft.DependencyInjection.Extensions;
using VELVEREN.Win32.AppManagerBusiness.Helpers;
using VELVEREN.Win32.NortaRia.ProvisionHandlers;
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;
using VELVEREN.Win32.ProjectResources;
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.Utilities.Wrapper.Abstract;
using Core.Business;
using Core.Model;
using Microsoft.Extensions.Logging;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using SampleType = VELVEREN.Win32.Agent.Entity.SampleType;

namespace VELVEREN.Win32.NortaRia.CommandHandlers
{
    public class ProvisionJobHandler : ICommandHandler, IProvisionJobHandler
    {
        private readonly IHelper helper;
        private readonly IProvisionHandlerFactory provisionHandlerFactory;
        private readonly IConditionHandlerFactory conditionHandlerFactory;
        private readonly IProvisionJobBusiness provisionJobBusiness;
        private readonly IFilesAndActionBusiness filesAndActionBusiness;
        private readonly IFileSystemWrapper fileWrapper;
        private readonly AgentHandler.Interrogator.Sender.ISampleSender sampleSender;
        private readonly IProvisionJobParser provisionJobParser;
        private readonly ILogger<ProvisionJobHandler> logger;
        /// <summary>
        /// The job being processed. ProcessCommandInternalAsync, ExecuteDetachedJobsAsync,
        /// SetJobToFailedAsync and UpdateProvisionJobDataBaseAsync all read and change it, so it
        /// must be set before any of them runs.
        /// </summary>
        private ProvisionJobModel provisionJobModel;

        public ProvisionJobHandler(IHelper helper, IProvisionHandlerFactory provisionHandlerFactory,
                                   IConditionHandlerFactory conditionHandlerFactory, IProvisionJobBusiness provisionJobBusiness,
                                   IFilesAndActionBusiness filesAndActionBusiness, IFileSystemWrapper fileSystemWrapper,
                                   AgentHandler.Interrogator.Sender.ISampleSender sampleSender, IProvisionJobParser provisionJobParser,
                                   ILogger<ProvisionJobHandler> logger)
        {
            this.helper = helper;
            this.provisionHandlerFactory = provisionHandlerFactory;
            this.conditionHandlerFactory = conditionHandlerFactory;
            this.provisionJobBusiness = provisionJobBusiness;
            this.filesAndActionBusiness = filesAndActionBusiness;
            fileWrapper = fileSystemWrapper;
            this.sampleSender = sampleSender;
            this.provisionJobParser = provisionJobParser;
            this.logger = logger;
        }

        /// <summary>
        /// Parses the payload into the shared job and marks it Started. Keeping the raw payload in
        /// ConditionPayload lets the queued pass reparse it later. The result is SUCCESS whenever
        /// parsing and the first save don't throw, because ProcessCommandInternalAsync catches its
        /// own exceptions and its bool result is not checked. An exception here gives an
        /// ExecutionResult without SUCCESS set.
        /// </summary>
        public async Task<ExecutionResult> ProcessCommandAsync(ProcessCommandEntity commandDetails)
        {
            try
            {
                provisionJobModel = provisionJobParser.GetProvisionJob(commandDetails.CommandPayload);
                provisionJobModel.Status = (int)ResultType.State.Started;
                provisionJobModel.ConditionPayload = commandDetails.CommandPayload;
                provisionJobModel.Logs = "Job execution is in progress";

                // This first save sends no sample, but it stamps LastProcessedTime, which
                // PreprocessingConditionCheck later uses to throttle the job.
                await UpdateProvisionJobDataBaseAsync(false).ConfigureAwait(false);
                await ProcessCommandInternalAsync(commandDetails).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Exception");
                return new ExecutionResult();
            }

            return new ExecutionResult { ExecutionStatus = ExecutionStatus.SUCCESS };
        }

        /// <summary>
        /// Re-runs stored jobs left in a resumable state. Returns false only if an exception
        /// escapes the loop, which also stops the remaining jobs from being processed in this pass.
        /// </summary>
        public async Task<bool> ProcessQueuedCommandsAsync()
        {
            try
            {
                var provisionJobs = await provisionJobBusiness.SelectAllProvisionJobsAsync().ConfigureAwait(false);
                // ToArray runs the lazy filter once, at a moment when the process check inside
                // GetJobsBasedOnProcessStatus has already decided which states are included.
                var provisionJobModels = GetJobsBasedOnProcessStatus(provisionJobs).ToArray();

                logger.LogDebug("No of queued jobs: {length} ", provisionJobModels.Length);
                foreach (var provisionJobModel in provisionJobModels)
                {
                    // A deferred, resumed job gives up once its retries pass 15.
                    // ExecuteDetachedJobsAsync raises RetryCount on each network failure while the
                    // job is resumed. For example, at RetryCount 16 the job is marked Failed and
                    // saved without being run or sampled.
                    if (provisionJobModel != null && provisionJobModel.Status == (int)ResultType.State.Deferred &&
                        provisionJobModel.PauseResume == (int)ControlType.ControlCommand.Resume &&
                        provisionJobModel.RetryCount > 15)
                    {
                        provisionJobModel.Status = (int)ResultType.State.Failed;

                        await CreateLogFileAndSaveProvisionJobAsync(provisionJobModel).ConfigureAwait(false);

                        continue;
                    }
                    else if (provisionJobModel.Status == (int)ResultType.State.Started || provisionJobModel.Status == (int)ResultType.State.Executed)
                    {
                        // Executed jobs pass the filter even while AWProcessCommands runs, and
                        // Started ones pass if it was not running at query time. This second check
                        // makes both wait for a later pass while that process exists.
                        if (Process.GetProcessesByName("AWProcessCommands").Length > 0)
                        {
                            logger.LogDebug("Command Processor is running. Skipping the execution of job now.");
                            continue;
                        }
                    }

                    // Only jobs whose frequency interval has elapsed since LastProcessedTime are
                    // run now.
                    if (PreprocessingConditionCheck(provisionJobModel))
                    {
                        // The shared field gets a fresh parse of the stored payload, so Products
                        // are rebuilt. It keeps the stored status, so an Executed job skips the
                        // pre-condition and detached phases in ProcessCommandInternalAsync.
                        this.provisionJobModel = provisionJobParser.GetProvisionJob(provisionJobModel.ConditionPayload);
                        this.provisionJobModel.Status = provisionJobModel.Status;
                        this.provisionJobModel.ConditionPayload = provisionJobModel.ConditionPayload;
                        this.provisionJobModel.Logs = "Job execution is in progress";
                        // Here the stored record, not the shared field, is marked Started and
                        // saved. The shared field is saved again, with its own status, when
                        // ProcessCommandInternalAsync finishes.
                        provisionJobModel.Status = (int)ResultType.State.Started;

                        await CreateLogFileAndSaveProvisionJobAsync(provisionJobModel).ConfigureAwait(false);
                        await ProcessCommandInternalAsync(new ProcessCommandEntity { CommandPayload = provisionJobModel.ConditionPayload }).ConfigureAwait(false);
                    }
                }
            }
            catch (Exception e)
            {
                logger.LogError(e, "Exception");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Hands every files-and-actions record whose status is UnInstalled to the AppManager
        /// handler, passing its product id. An exception from any record is logged and ends the
        /// loop, so later records wait for another call.
        /// </summary>
        public async Task UnInstallAllFilesAndActionsAsync()
        {
            try
            {
                var fileAndActionModels = (await filesAndActionBusiness.SelectAllFilesAndActionAsync().ConfigureAwait(false))
                                          .Where(files => files.Status == (int)ResultType.File.UnInstalled).ToArray();

                logger.LogDebug("Files to uninstall {length}", fileAndActionModels.Length);

                foreach (var fileAndActionModel in fileAndActionModels)
                {
                    var appManagerHandler = provisionHandlerFactory.CreateObject(ProvisionProductEnum.AppManager);

                    await appManagerHandler.ProcessCommandAsync(new ProvisionProduct { ProductId = fileAndActionModel.ProductId.ToString() })
                        .ConfigureAwait(false);
                }
            }
            catch (Exception e)
            {
                logger.LogError(e, "Exception");
            }
        }

        /// <summary>
        /// Applies a profile-reported status to the Started job that installs that profile.
        /// GetJobIdByProfileIdAsync returns 0 when nothing matches; the method then stops only if
        /// no job is stored under id 0.
        /// </summary>
        public async Task SetJobStatusWithProfileAsync(string profileId, DevicePolicyJobStatus devicePolicyJobStatus, string jobStatusMessage)
        {
            try
            {
                var jobId = await GetJobIdByProfileIdAsync(profileId).ConfigureAwait(false);
                logger.LogDebug("The JobId for Profile {profileId} is {jobId}", profileId, jobId);

                var job = await provisionJobBusiness.SelectProvisionJobAsync(jobId).ConfigureAwait(false);

                if (job is null)
                {
                    return;
                }

                job.Status = (int)devicePolicyJobStatus;
                job.Logs = jobStatusMessage;

                // The profiles sample goes first. The job is then saved, which empties Logs when
                // the file write succeeds, and only after that is its status sample sent.
                await SendInterrogatorSampleAsync(SampleType.Profiles).ConfigureAwait(false);

                await CreateLogFileAndSaveProvisionJobAsync(job).ConfigureAwait(false);

                await SendInterrogatorSampleAsync(SampleType.JobStatuses, job).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                logger.LogError(e, "Exception");
            }
        }

        /// <summary>
        /// Stamps LastProcessedTime, saves the shared job and, unless sendSample is false, reports
        /// it as a JobStatuses sample. PreprocessingConditionCheck measures the frequency interval
        /// from this timestamp.
        /// </summary>
        private async Task UpdateProvisionJobDataBaseAsync(bool sendSample = true)
        {
            provisionJobModel.LastProcessedTime = DateTime.Now;

            await CreateLogFileAndSaveProvisionJobAsync(provisionJobModel).ConfigureAwait(false);

            if (sendSample)
            {
                await SendInterrogatorSampleAsync(SampleType.JobStatuses, provisionJobModel).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Runs one job in up to three phases. Unless the job is already Executed (its detached
        /// downloads done on an earlier pass), it checks pre-conditions and runs detached
        /// downloads. It then checks intermediate post-conditions and runs the products in order.
        /// Returns false when a phase stops the job or an exception is logged, and true after the
        /// final status is saved.
        /// </summary>
        private async Task<bool> ProcessCommandInternalAsync(ProcessCommandEntity commandDetails)
        {
            try
            {
                if (provisionJobModel.Status != (int)ResultType.State.Executed)
                {
                    var result = await conditionHandlerFactory.CheckForConditionsAsync(provisionJobParser, commandDetails.CommandPayload, ConditionType.BePreCondition).ConfigureAwait(false);
                    // FrequencyLimit is taken from each condition check. The later check
                    // overwrites this value, and the last one sets the next queued-run interval.
                    provisionJobModel.FrequencyLimit = result.SetFrequency;

                    // Unmet pre-conditions leave the job CondNotPresent, which the queue pass
                    // picks up again once the interval elapses. Condition logs replace the
                    // in-progress text only when they are non-empty.
                    if (result.ConditionStatus == ConditionResultStatus.CONDITIONS_FAILED)
                    {
                        provisionJobModel.Status = (int)ResultType.State.CondNotPresent;

                        if (!string.IsNullOrEmpty(result.Logs))
                        {
                            provisionJobModel.Logs = result.Logs;
                        }

                        await UpdateProvisionJobDataBaseAsync().ConfigureAwait(false);

                        return false;
                    }
                    else if (result.ConditionStatus == ConditionResultStatus.CANCEL_EXECUTION)
                    {
                        // A cancel marks every product's files-and-actions record InstalledFailed
                        // and the job Failed.
                        await SetJobToFailedAsync(result.Logs).ConfigureAwait(false);

                        return false;
                    }

                    // ExecuteDetachedJobsAsync saves its own status on failure, so a false here
                    // just ends the run.
                    if (!(await ExecuteDetachedJobsAsync().ConfigureAwait(false)))
                    {
                        return false;
                    }
                }

                var products = provisionJobModel.Products;

                // Post-conditions are checked on every pass, including resumed Executed jobs. Any
                // status other than satisfied or cancel leaves conditionSatisfied false: no
                // product runs, but files-and-actions records are still written.
                var conditionResult = await conditionHandlerFactory.CheckForConditionsAsync(provisionJobParser, commandDetails.CommandPayload, ConditionType.IntermediatePostCondition)
                                                                      .ConfigureAwait(false);

                provisionJobModel.FrequencyLimit = conditionResult.SetFrequency;

                if (conditionResult.ConditionStatus == ConditionResultStatus.CANCEL_EXECUTION)
                {
                    logger.LogDebug("Job canceled due to condition");

                    await SetJobToFailedAsync(conditionResult.Logs).ConfigureAwait(false);

                    return false;
                }

                var logs = conditionResult.Logs;
                var conditionSatisfied = conditionResult.ConditionStatus == ConditionResultStatus.CONDITIONS_SATISFIED;

                // These flags, gathered across products, decide the final status below.
                // executionSuccess also gates the loop, so after the first FAILURE the later
                // products are skipped rather than run.
                var executionSuccess = true;
                var installProfilePresent = false;
                var anyJobInProgress = false;
                var downloadFailedNetworkIssue = false;

                if (products.Count > 0)
                {
                    foreach (ProvisionProduct provisionProduct in products)
                    {
                        if ((conditionSatisfied && executionSuccess))
                        {
                            // Handlers run attached here; the detached phase set this flag to true
                            // for products with files to download.
                            provisionProduct.ExecuteDetached = false;

                            var provisionHandler = provisionHandlerFactory.CreateObject(provisionProduct.ProductType);

                            var executionResult = await provisionHandler.ProcessCommandAsync(provisionProduct).ConfigureAwait(false);

                            // Logs from the condition check and from each product are concatenated
                            // in order.
                            logs += executionResult.Logs;

                            if (executionResult.ExecutionStatus == ExecutionStatus.FAILURE)
                            {
                                executionSuccess = false;
                                if (executionResult.DownloadFailedFromNetworkIssue)
                                {
                                    downloadFailedNetworkIssue = true;
                                }
                            }
                            else if (executionResult.ExecutionStatus == ExecutionStatus.FILES_PRESENT_FOR_DOWNLOAD)
                            {
                                // FILES_PRESENT_FOR_DOWNLOAD means the product is not finished,
                                // which keeps the job Started.
                                anyJobInProgress = true;
                            }
                        }

                        if (conditionSatisfied)
                        {
                            // Profile products are noted even when skipped after a failure, as
                            // long as conditions held, so a Profiles sample is still sent.
                            if (provisionProduct.ProductType == ProvisionProductEnum.InstallUserProfile ||
                               provisionProduct.ProductType == ProvisionProductEnum.InstallDeviceProfile)
                            {
                                installProfilePresent = true;
                            }
                        }

                        // Every files-and-actions product gets a record, whether it ran or not.
                        // With conditions satisfied, a successful run gives NOT_APPLICABLE. A
                        // failure gives COMPLIANCE_FAILURE, unless any product's failure was a
                        // network download error, in which case it gives NOT_INSTALLED_YET. Unmet
                        // conditions also give NOT_INSTALLED_YET.
                        if (provisionProduct.ProductType == ProvisionProductEnum.FilesAndActions)
                        {
                            var producrDeviceStatus = ProductDeviceStatus.NOT_APPLICABLE;

                            if (conditionSatisfied && !executionSuccess)
                            {
                                producrDeviceStatus = ProductDeviceStatus.COMPLIANCE_FAILURE;

                                if (downloadFailedNetworkIssue)
                                {
                                    producrDeviceStatus = ProductDeviceStatus.NOT_INSTALLED_YET;
                                }
                            }
                            else if (!conditionSatisfied)
                            {
                                producrDeviceStatus = ProductDeviceStatus.NOT_INSTALLED_YET;
                            }
                            // Records are tied to the first product's job id. ProductId and
                            // Version keep their defaults when the strings are not integers; for
                            // example, a Version of "1.2" is not stored.
                            var fileAndActionModel = new FileAndActionModel
                            {
                                Payload = provisionProduct.Payload,
                                Name = provisionProduct.ProductName,
                                ProvisionJobId = ((ProvisionProduct)products[0]).ProvisionJobId,
                                Status = (int)producrDeviceStatus
                            };

                            if (int.TryParse(provisionProduct.ProductId, out int id))
                            {
                                fileAndActionModel.ProductId = id;
                            }

                            if (int.TryParse(provisionProduct.Version, out id))
                            {
                                fileAndActionModel.Version = id;
                            }

                            await filesAndActionBusiness.SaveFilesAndActionAsync(fileAndActionModel).ConfigureAwait(false);
                        }
                    }
                }

                // Logs are replaced only when something was gathered, so an empty run keeps the
                // earlier text.
                if (!string.IsNullOrEmpty(logs))
                {
                    provisionJobModel.Logs = logs;
                }

                // Precedence: unmet conditions come first, then failure, then products still
                // downloading (Started), and otherwise Successful. A failure becomes Deferred if
                // caused by a network download error, so it is retried, and Failed otherwise. An
                // Executed job with unmet post-conditions stays Executed, so later passes re-check
                // them without redoing downloads.
                if (!conditionSatisfied)
                {
                    logger.LogDebug("Condition failed!");

                    if (provisionJobModel.Status != (int)ResultType.State.Executed)
                    {
                        provisionJobModel.Status = (int)ResultType.State.CondNotPresent;
                    }
                }
                else if (!executionSuccess)
                {
                    if (downloadFailedNetworkIssue)
                    {
                        logger.LogDebug("Assigning Job to Deferred. Network error during downloading a file.");
                        provisionJobModel.Status = (int)ResultType.State.Deferred;
                    }
                    else
                    {
                        logger.LogDebug("Assigning Job into failed state");
                        provisionJobModel.Status = (int)ResultType.State.Failed;
                    }
                }
                else if (anyJobInProgress)
                {
                    logger.LogDebug("Some product in progress, assigning job to Started state");

                    provisionJobModel.Logs = "Job execution is in progress";
                    provisionJobModel.Status = (int)ResultType.State.Started;
                }
                else
                {
                    provisionJobModel.Logs = "Jobs executed successfully";
                    provisionJobModel.Status = (int)ResultType.State.Successful;
                }

                if (installProfilePresent)
                {
                    await SendInterrogatorSampleAsync(SampleType.Profiles).ConfigureAwait(false);
                }

                // This final save sends a JobStatuses sample.
                await UpdateProvisionJobDataBaseAsync().ConfigureAwait(false);
            }
            catch (Exception e)
            {
                logger.LogError(e, "Exception");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Runs only the products flagged FilesPresentForDownload, with ExecuteDetached set, and
        /// sets the job status from the outcome. With none flagged the job is Started; if all
        /// succeed it is Executed, so later passes skip this phase. A network download failure
        /// defers the job, and other failures fail it through SetJobToFailedAsync. Returns true
        /// only in the first two cases, after a save without a sample.
        /// </summary>
        private async Task<bool> ExecuteDetachedJobsAsync()
        {
            var products = provisionJobModel.Products;
            var logs = string.Empty;
            var success = true;
            var filesPresent = false;
            var downloadFailedFromNetworkIssue = false;

            foreach (ProvisionProduct provisionProduct in products)
            {
                if (provisionProduct.FilesPresentForDownload)
                {
                    filesPresent = true;
                    provisionProduct.ExecuteDetached = true;

                    var provisionHandler = provisionHandlerFactory.CreateObject(provisionProduct.ProductType);

                    var executionResult = await provisionHandler.ProcessCommandAsync(provisionProduct).ConfigureAwait(false);

                    logs += executionResult.Logs;

                    if (executionResult.ExecutionStatus == ExecutionStatus.FAILURE)
                    {
                        if (executionResult.DownloadFailedFromNetworkIssue)
                        {
                            downloadFailedFromNetworkIssue = true;
                        }

                        success = false;
                    }
                }
            }

            if (!string.IsNullOrEmpty(logs))
            {
                provisionJobModel.Logs = logs;
            }

            if (!filesPresent)
            {
                provisionJobModel.Status = (int)ResultType.State.Started;
            }
            else if (success)
            {
                provisionJobModel.Status = (int)ResultType.State.Executed;
            }
            else
            {
                if (downloadFailedFromNetworkIssue)
                {
                    provisionJobModel.Status = (int)ResultType.State.Deferred;

                    // Retries are counted only for resumed jobs; ProcessQueuedCommandsAsync fails
                    // them once the count passes 15.
                    if (provisionJobModel.PauseResume == (int)ControlType.ControlCommand.Resume)
                    {
                        provisionJobModel.RetryCount = provisionJobModel.RetryCount + 1;
                    }

                    await UpdateProvisionJobDataBaseAsync().ConfigureAwait(false);

                    return false;
                }
                else
                {
                    provisionJobModel.Status = (int)ResultType.State.Failed;

                    await SetJobToFailedAsync(logs).ConfigureAwait(false);

                    return false;
                }
            }

            await UpdateProvisionJobDataBaseAsync(false).ConfigureAwait(false);

            return true;
        }

        /// <summary>
        /// provisionJobModel is left null when sending Profiles samples from this class.
        /// </summary>
        private async Task SendInterrogatorSampleAsync(SampleType type, ProvisionJobModel provisionJobModel = null)
        {
            await sampleSender.SendSampleAsync(type, provisionJobModel).ConfigureAwait(false);
        }

        /// <summary>
        /// Records every product of the shared job as InstalledFailed in the files-and-actions
        /// store, using the first product's job id. It then marks the job Failed with the given
        /// logs, saves it and sends a status sample. Null Products skip only the per-product
        /// records.
        /// </summary>
        private async Task SetJobToFailedAsync(string logs)
        {
            var products = provisionJobModel.Products;
            if (products != null)
            {
                foreach (ProvisionProduct provisionProduct in products)
                {
                    var fileAndActionModel = new FileAndActionModel
                    {
                        Payload = provisionProduct.Payload,
                        Name = provisionProduct.ProductName,
                        ProvisionJobId = ((ProvisionProduct)products[0]).ProvisionJobId,
                        Status = (int)ResultType.File.InstalledFailed,
                    };

                    if (int.TryParse(provisionProduct.ProductId, out int id))
                    {
                        fileAndActionModel.ProductId = id;
                    }

                    if (int.TryParse(provisionProduct.Version, out id))
                    {
                        fileAndActionModel.Version = id;
                    }

                    await filesAndActionBusiness.SaveFilesAndActionAsync(fileAndActionModel).ConfigureAwait(false);
                }
            }

            provisionJobModel.Status = (int)ResultType.State.Failed;
            provisionJobModel.Logs = logs;
            await UpdateProvisionJobDataBaseAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Decides whether a stored job is due. Never-processed jobs are due; otherwise the seconds
        /// since LastProcessedTime must reach the job's frequency. For example, 600 seconds since
        /// processing with a frequency of 3600 seconds gives false, while 3600 or more gives true.
        /// Any exception counts as due.
        /// </summary>
        private bool PreprocessingConditionCheck(ProvisionJobModel model)
        {
            try
            {
                if (model.LastProcessedTime != null)
                {
                    var currentTime = DateTime.Now;
                    var timeSinceExecution = currentTime.Subtract((DateTime)model.LastProcessedTime);

                    if (timeSinceExecution.TotalSeconds < provisionJobParser.GetFrequncyInSeconds((FrequencyLimit)model.FrequencyLimit))
                    {
                        return false;
                    }
                }

                return true;
            }
            catch (Exception)
            {
                return true;
            }
        }

        /// <summary>
        /// Finds the PolicyJobId of a Started job whose payload holds an InstallUserProfile product
        /// with this profile id, using the install-profile handler to read the id from each
        /// product. The comparison is exact and case-sensitive. Returns 0 when nothing matches or
        /// anything throws, including the cast of the factory's handler.
        /// </summary>
        private async Task<int> GetJobIdByProfileIdAsync(string profileId)
        {
            try
            {
                var jobProvisionModels = (await provisionJobBusiness.SelectAllProvisionJobsAsync().ConfigureAwait(false)).Where(provisionJobModel => provisionJobModel.Status == (int)ResultType.State.Started);

                var installHandler = (InstallJobProfileHandler)provisionHandlerFactory.CreateObject(ProvisionProductEnum.InstallUserProfile);

                foreach (var provisionJobModel in jobProvisionModels)
                {
                    var job = provisionJobParser.GetProvisionJob(provisionJobModel.ConditionPayload);
                    if (job != null && job.Products != null)
                    {
                        foreach (ProvisionProduct provisionProduct in job.Products)
                        {
                            if (provisionProduct.ProductType == ProvisionProductEnum.InstallUserProfile && string.Compare(installHandler.GetProfileId(provisionProduct), profileId) == 0)
                            {
                                return provisionJobModel.PolicyJobId;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                return 0;
            }
            return 0;
        }

        /// <summary>
        /// Any error while reading the process list is treated as not running.
        /// </summary>
        private bool IsAwProcessCommandsProcessRunning()
        {
            try
            {
                var isProcessesCountGreaterThanZero = Process.GetProcessesByName("AWProcessCommands").Length != 0;
                logger.LogDebug("IsAwProcessCommandsProcessRunning : {IsProcessesCountGreaterThanZero}", isProcessesCountGreaterThanZero);
                return isProcessesCountGreaterThanZero;
            }
            catch (Exception e)
            {
                logger.LogError(e, "Exception getting processes");
                return false;
            }
        }

        /// <summary>
        /// While AWProcessCommands runs, Started jobs are left out so they are not run alongside
        /// it. Executed, CondNotPresent and Deferred jobs are returned either way. Where is lazy,
        /// so the filter itself runs when the caller enumerates the result.
        /// </summary>
        private IEnumerable<ProvisionJobModel> GetJobsBasedOnProcessStatus(IEnumerable<ProvisionJobModel> provisionJobs)
        {
            logger.LogDebug("Getting Jobs based on Process Status,");
            try
            {
                if (IsAwProcessCommandsProcessRunning())
                {
                    return provisionJobs.Where(provisionJobModel => (provisionJobModel.Status == (int)ResultType.State.Executed)
                                                                              || (provisionJobModel.Status == (int)ResultType.State.CondNotPresent)
                                                                              || (provisionJobModel.Status == (int)ResultType.State.Deferred));
                }
                else
                {
                    return provisionJobs.Where(provisionJobModel => (provisionJobModel.Status == (int)ResultType.State.Executed)
                                                                          || (provisionJobModel.Status == (int)ResultType.State.CondNotPresent)
                                                                          || (provisionJobModel.Status == (int)ResultType.State.Deferred)
                                                                          || (provisionJobModel.Status == (int)ResultType.State.Started));
                }
            }
            catch (Exception e)
            {
                logger.LogError("{Exception}", e);
                return Array.Empty<ProvisionJobModel>();
            }
        }

        /// <summary>
        /// Writes the job's Logs to a file under ProductsJobLogsPath named from Name and
        /// PolicyJobId, replacing any earlier file, then saves the record. For example, Name
        /// "Setup" with id 42 gives "Setup_42.txt". Logs are cleared only when the write succeeds,
        /// so after a write failure the text is stored in the record instead.
        /// </summary>
        private Task<bool> CreateLogFileAndSaveProvisionJobAsync(ProvisionJobModel provisionJobModel)
        {
            try
            {
                var logPath = helper.ProductsJobLogsPath;
                fileWrapper.CreateDirectory(logPath);

                var filePath = Path.Combine(logPath, $"{provisionJobModel.Name}_{provisionJobModel.PolicyJobId}.txt");

                fileWrapper.DeleteFile(filePath, false);
                fileWrapper.WriteAllText(filePath, provisionJobModel.Logs);

                provisionJobModel.Logs = string.Empty;
            }
            catch (Exception e)
            {
                logger.LogWarning(e, "Failed to write Job Logs to the path. JobId: {PolicyJobId}", provisionJobModel.PolicyJobId);
            }

            // The save task is returned rather than awaited, so save errors reach the caller, not
            // the catch above.
            return provisionJobBusiness.SaveProvisionJobAsync(provisionJobModel);
        }
    }
}
