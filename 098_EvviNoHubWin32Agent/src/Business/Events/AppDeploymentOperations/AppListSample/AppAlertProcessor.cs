/*
 * Holds pending application alerts in two concurrent dictionaries keyed by product code and sends
 * them in batches. The two AddorUpdateAppAlertData overloads merge incoming DeploymentOperation or
 * ApplicationData entries. ProcessAlertDataAsync copies and empties both dictionaries. When
 * unified app sampling is off, it passes the copies unfiltered to the managed-sample sender.
 * Otherwise it builds one unified sample for each entry that belongs to the active user or to no
 * user, and sends them all as one partial request. Adds and the flush share a single-slot
 * semaphore, and the flush holds it for its whole run, so an add waits until the send has
 * finished.
 */
namespace EvviNo.Hub.Win32Agent.Business.Events.AppDeploymentOperations.AppListSample
{
    using VELVEREN.Win32.Utilities.UnifiedAppSample;
    using AgentHandler.UnifiedAppSample;
    using LanvaRen.UEM.SamplesDataModel.UnifiedAppSampling;
    using Core.Business;
    using Core.Model;
    using Google.Protobuf;
    using Microsoft.Extensions.Logging;
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using EvviNo.Hub.HubApi.Apps;
    using EvviNo.Hub.Logging;
    using EvviNo.Hub.Win32Agent.Business.ApplicationDetailsHelper;

    /// <summary>
    /// Handles the app alert data logic.
    /// </summary>
    public class AppAlertProcessor : IAppAlertProcessor
    {
        /// <summary>
        /// Logger instance.
        /// </summary>
        private readonly ILogger<AppAlertProcessor> logger;

        /// <summary>
        /// Sends managed application samples.
        /// </summary>
        private readonly ISendManagedApplicationSample sendManagedApplicationSample;

        /// <summary>
        /// Provides access to application helpers.
        /// </summary>
        private readonly IApplicationHelper applicationHelper;

        /// <summary>
        /// Provides access to user mapping business logic.
        /// </summary>
        private readonly IUserMapBusiness userMapBusiness;

        /// <summary>
        /// Managed application data handler.
        /// </summary>
        private readonly IHandleManagedApplicationData managedApplicationDataHandler;

        /// <summary>
        /// Unified app sample sender.
        /// </summary>
        private readonly IUnifiedAppSampleSender unifiedAppSampleSender;

        /// <summary>
        /// Unified app sample utility.
        /// </summary>
        private readonly IUnifiedAppSampleUtility unifiedAppSampleUtility;

        /// <summary>
        /// With a count of one, this semaphore keeps every add from running between the copy and
        /// the Clear in ProcessAlertDataAsync, so no alert can arrive in that gap and be lost. The
        /// flush keeps it across all of its awaits, so adds block for the length of a send.
        /// </summary>
        private readonly SemaphoreSlim semaphore = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Pending deployment-operation alerts keyed by product code. A second alert for the same
        /// code is passed through the caller's update factory rather than stored as a duplicate.
        /// </summary>
        private readonly ConcurrentDictionary<string, DeploymentOperation> appAlertDictionary;
        /// <summary>
        /// Pending application-data alerts, also keyed by product code. They are kept apart from
        /// deployment operations because they need no app lookup before a sample is built.
        /// </summary>
        private readonly ConcurrentDictionary<string, ApplicationData> appDataAlertDictionary;

        /// <summary>
        /// Initializes a new instance of the <see cref="AppAlertProcessor"/> class.
        /// </summary>
        /// <param name="sendManagedApplicationSample">Sends managed application samples.</param>
        /// <param name="applicationHelper">Provides access to application helpers.</param>
        /// <param name="userMapBusiness">Provides access to user mapping business logic.</param>
        /// <param name="managedApplicationDataHandler">Managed application data handler.</param>
        /// <param name="unifiedAppSampleSender">Unified app sample sender.</param>
        /// <param name="unifiedAppSampleUtility">Unified app sample utility.</param>
        /// <param name="logger">Logger instance.</param>
        public AppAlertProcessor(
            ISendManagedApplicationSample sendManagedApplicationSample,
            IApplicationHelper applicationHelper,
            IUserMapBusiness userMapBusiness,
            IHandleManagedApplicationData managedApplicationDataHandler,
            IUnifiedAppSampleSender unifiedAppSampleSender,
            IUnifiedAppSampleUtility unifiedAppSampleUtility,
            ILogger<AppAlertProcessor> logger)
        {
            this.appAlertDictionary = new ConcurrentDictionary<string, DeploymentOperation>();
            this.appDataAlertDictionary = new ConcurrentDictionary<string, ApplicationData>();
            this.sendManagedApplicationSample = sendManagedApplicationSample;
            this.applicationHelper = applicationHelper;
            this.userMapBusiness = userMapBusiness;
            this.managedApplicationDataHandler = managedApplicationDataHandler;
            this.unifiedAppSampleSender = unifiedAppSampleSender;
            this.unifiedAppSampleUtility = unifiedAppSampleUtility;
            this.logger = logger;
        }

        /// <summary>
        /// Gets or sets a value indicating whether the agent subscribes to alert events.
        /// </summary>
        public bool IsSubscribedToAlertEvent { get; set; }
 

        /// <summary>
        /// Processes staged alert sample data for managed applications.
        /// </summary>
        /// <returns>Alert processing task.</returns>
        public async Task ProcessAlertDataAsync()
        {
            using (this.logger.BeginCorrelationIdScope())
            {
                try
                {
                    await this.semaphore.WaitAsync().ConfigureAwait(false);

                    // Each flush clears the subscription flag before it does any other work, even
                    // if it later returns early or fails.
                    this.IsSubscribedToAlertEvent = false;
                    // Each dictionary is copied and then cleared while the semaphore is held. The
                    // flush then works on a fixed snapshot, and alerts that arrive afterwards
                    // start a new batch. Failures are only logged, so a drained snapshot is not
                    // put back.
                    var alertdatadictionary = new Dictionary<string, DeploymentOperation>(appAlertDictionary);
                    this.appAlertDictionary.Clear();
                    var alertAppdatadictionary = new Dictionary<string, ApplicationData>(appDataAlertDictionary);
                    this.appDataAlertDictionary.Clear();

                    // With unified sampling off, both snapshots go straight to the managed-sample
                    // sender, one call per dictionary. No active-user lookup or eligibility filter
                    // is applied on this path.
                    if (!await this.unifiedAppSampleUtility.IsUnifiedAppSamplingEnabledAsync().ConfigureAwait(false))
                    {
                        await this.sendManagedApplicationSample.ProcessAlertDataAsync(alertdatadictionary).ConfigureAwait(false);
                        await this.sendManagedApplicationSample.ProcessAlertDataAsync(alertAppdatadictionary).ConfigureAwait(false);
                        return;
                    }

                    // The active user's SID decides which user-scoped alerts qualify, and the
                    // user's UUID is attached to the request further down.
                    var activeUser = await this.userMapBusiness.GetActiveUserModelAsync().ConfigureAwait(false);
                    this.logger.LogDebug("App alert processing started, active user is : {@user}", activeUser);
                    var applicationSampleV1Modellist = new List<ApplicationSampleV1Model>();

                    // Deployment-operation samples are added first and application-data samples
                    // second, so the request lists them in that order.
                    await AddDeploymentOperationSamplesAsync(alertdatadictionary, activeUser.UserSid, applicationSampleV1Modellist)
                        .ConfigureAwait(false);
                    await AddApplicationDataSamplesAsync(alertAppdatadictionary, activeUser.UserSid, applicationSampleV1Modellist)
                        .ConfigureAwait(false);

                    // The list is empty when both snapshots were empty or when every entry
                    // belonged to a different user. In that case nothing is sent.
                    if (!applicationSampleV1Modellist.Any())
                    {
                        this.logger.LogWarning("No apps in model to process alert");
                        return;
                    }
                   
                    var appSampleRequestModel = new ApplicationSampleRequestV1Model();
                    appSampleRequestModel.ApplicationSamples.Add(applicationSampleV1Modellist);
                    // The request is flagged partial because it carries only the alerted apps.
                    appSampleRequestModel.IsPartialSample = true;
                    // A UUID string is turned into the 16-byte Guid form, and a blank UUID becomes
                    // an empty ByteString. A non-blank value that is not a GUID makes Guid.Parse
                    // throw. The catch below logs that, and the batch is not sent.
                    appSampleRequestModel.UserUuid = string.IsNullOrWhiteSpace(activeUser.UserUuid)
                        ? ByteString.Empty
                        : ByteString.CopyFrom(Guid.Parse(activeUser.UserUuid).ToByteArray());
                    this.logger.LogDebug("Sending alert app sample for {@sample}", appSampleRequestModel);
                    await this.unifiedAppSampleSender.SendUnifiedAppSampleAsync(appSampleRequestModel).ConfigureAwait(false);
                }
                catch (Exception ex)
                {
                    // Every failure is logged and swallowed, including failures from the sender
                    // and the user lookup, so callers never see an exception from a flush.
                    this.logger.LogError(ex, "Managed app alert processing failed.");
                }
                finally
                {
                    // Releasing in finally frees the slot on the normal path, on early returns and
                    // after a logged failure.
                    this.semaphore.Release();
                }
            }
        }

        /// <summary>
        /// Adds or updates app alert data for processing.
        /// </summary>
        /// <param name="productCode">Application product code</param>
        /// <param name="data">Alerted data for processing</param>
        /// <param name="updateValueFactory">Function that would be used if application already exists on dictionary</param>
        public async Task AddorUpdateAppAlertData(
            string productCode,
            DeploymentOperation data,
            Func<string, DeploymentOperation, DeploymentOperation> updateValueFactory)
        {
            // This waits on the same semaphore as the flush. For example, if "A" is already
            // pending, the stored value becomes updateValueFactory("A", existing); if it is not,
            // data is stored as it is.
            await this.semaphore.WaitAsync().ConfigureAwait(false);
            try
            {
                this.appAlertDictionary.AddOrUpdate(productCode, data, updateValueFactory);
            }
            finally
            {
                this.semaphore.Release();
            }
        }

        /// <summary>
        /// Adds or updates app alert data for processing.
        /// </summary>
        /// <param name="productCode">Application product code</param>
        /// <param name="data">Alerted data for processing</param>
        /// <param name="updateValueFactory">Function that would be used if application already exists on dictionary</param>
        public async Task AddorUpdateAppAlertData(
            string productCode,
            ApplicationData data,
            Func<string, ApplicationData, ApplicationData> updateValueFactory)
        {
            // This works like the DeploymentOperation overload but fills the application-data
            // dictionary. That dictionary is drained in the same flush.
            await this.semaphore.WaitAsync().ConfigureAwait(false);
            try
            {
                this.appDataAlertDictionary.AddOrUpdate(productCode, data, updateValueFactory);
            }
            finally
            {
                this.semaphore.Release();
            }
        }


        /// <summary>
        /// Validates if the application data is eligible for processing.
        /// </summary>
        /// <param name="applicationData">Application data.</param>
        /// <param name="userSid">User Sid.</param>
        private static bool IsEligibleForProcessing(ApplicationData applicationData, string userSid)
        {
            // An entry qualifies when it is not null and is either machine-wide (blank UserId) or
            // owned by the active user, compared case-insensitively. For example, UserId
            // "S-1-5-21-A" matches userSid "s-1-5-21-a", and a blank UserId matches any user. A
            // null userSid matches only machine-wide entries.
            return applicationData != null &&
                (string.IsNullOrWhiteSpace(applicationData.UserId) ||
                 string.Equals(userSid, applicationData.UserId, StringComparison.InvariantCultureIgnoreCase));
        }

        /// <summary>
        /// For each deployment operation, this looks up the installed app's data by product code in
        /// the user or system scope. It then builds the sample from both the operation and that
        /// data. A null lookup result fails the eligibility check, so that alert is skipped.
        /// </summary>
        private async Task AddDeploymentOperationSamplesAsync(
            IReadOnlyDictionary<string, DeploymentOperation> alertDataDictionary,
            string userSid,
            List<ApplicationSampleV1Model> applicationSampleV1Model)
        {
            foreach (var alertData in alertDataDictionary.Values)
            {
                var applicationData = await this.applicationHelper
                    .GetUserOrSystemApplicationAsync(alertData.ProductCode, userSid).ConfigureAwait(false);
                this.logger.LogDebug("App data for processing : {@App}", applicationData);

                if (IsEligibleForProcessing(applicationData, userSid))
                {
                    this.logger.LogDebug("Processing alert for data {@DeploymentOperation}", alertData);
                    var appSample = await this.managedApplicationDataHandler
                        .BuildUnifiedAppSample(alertData, applicationData).ConfigureAwait(false);
                    applicationSampleV1Model.Add(appSample);
                }
            }
        }

        /// <summary>
        /// Application-data alerts already carry their app data, so each sample is built from the
        /// data alone, with no lookup.
        /// </summary>
        private async Task AddApplicationDataSamplesAsync(
            IReadOnlyDictionary<string, ApplicationData> alertAppDataDictionary,
            string userSid,
            List<ApplicationSampleV1Model> applicationSampleV1Model)
        {
            foreach (var applicationAlertData in alertAppDataDictionary.Values)
            {
                if (IsEligibleForProcessing(applicationAlertData, userSid))
                {
                    this.logger.LogDebug("Processing alert for data {@ApplicationData}", applicationAlertData);
                    var appSample = await this.managedApplicationDataHandler
                         .BuildUnifiedAppSample(applicationAlertData).ConfigureAwait(false);
                    applicationSampleV1Model.Add(appSample);
                }
            }
        }
    }
}
