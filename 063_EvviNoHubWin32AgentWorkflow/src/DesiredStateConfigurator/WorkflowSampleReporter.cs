using LanvaRen.UEM.WorkflowEngine.Models;
using VELVEREN.Win32.Unified.Rest;
using VELVEREN.Win32.Utilities.Extensions;
using VELVEREN.Win32.Utilities.GenericHelper;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Polly;
using Polly.Retry;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using EvviNo.Hub.Win32Agent.Common;
using EvviNo.Hub.Win32Agent.Common.Polly;
using EvviNo.Hub.Win32Agent.Common.Rest;
using EvviNo.Hub.Win32Agent.Common.Util;
using EvviNo.Hub.Win32Agent.Workflow.StepLogs;

namespace EvviNo.Hub.Win32Agent.Workflow.DesiredStateConfigurator
{
    using Core.Business;
    using Core.Provider;

    public class WorkflowSampleReporter : IWorkflowSampleReporter
    {
        /// <summary>
        /// {0} is the server name from the helper and {1} is the device uuid.
        /// </summary>
        private const string WorkflowStatusUrl = "https://{0}/devicesgateway/devices/{1}/workflows/status";
        private const string WorkflowSelectiveStatusUrl = "https://{0}/devicesgateway/devices/{1}/workflows/selective-status";
        private const string PaddingCharacters = "...";
        /// <summary>
        /// Longest Reason text kept after truncation; longer JSON is cut and marked with
        /// PaddingCharacters.
        /// </summary>
        private const int MaxLengthOfReasonField = 200;

        private readonly IUemSecureRestClient restClient;
        private readonly IHelper helper;
        private readonly IHandleWorkflowStepLog handleWorkflowStepLog;
        private readonly ILogger<WorkflowSampleReporter> logger;
        private readonly IAgentSettingsProvider agentSettingsProvider;

        public WorkflowSampleReporter(
            IUemSecureRestClient restClient,
            IHelper helper,
            ILogger<WorkflowSampleReporter> logger,
            IHandleWorkflowStepLog handleWorkflowStepLog,
            IAgentSettingsProvider agentSettingsProvider
        )
        {
            Enforce.NotNull(restClient, nameof(restClient));
            Enforce.NotNull(helper, nameof(helper));
            Enforce.NotNull(logger, nameof(logger));
            Enforce.NotNull(handleWorkflowStepLog, nameof(handleWorkflowStepLog));
            Enforce.NotNull(agentSettingsProvider, nameof(agentSettingsProvider));
            this.restClient = restClient;
            this.helper = helper;
            this.logger = logger;
            this.handleWorkflowStepLog = handleWorkflowStepLog;
            this.agentSettingsProvider = agentSettingsProvider;
        }

        /// <summary>
        /// The selective post has no retry policy, so a single failed attempt is returned as is.
        /// </summary>
        public async Task<HttpStatusCode> ReportWorkflowSelectiveSampleAsync(System.Guid deviceUuid,
            IReadOnlyCollection<WorkflowStatusReportingModel> workflowStatuses)
        {
            // Copying the list protects the caller's collection from reassignment, but the model
            // objects are shared, so a Reason set later also shows on the caller's objects.
            IEnumerable<WorkflowStatusReportingModel> statuses = new List<WorkflowStatusReportingModel>(workflowStatuses);
            statuses = await HandleStepStatusInfo(statuses).ConfigureAwait(false);
            
            var url = string.Format(WorkflowSelectiveStatusUrl, helper.GetServerName(), deviceUuid.ToString());
            var headers = new Dictionary<string, string>();
            var isSelectiveReportEnabled =
                await agentSettingsProvider.IsServerFeatureEnabledAsync("SendSelectiveStepSampleForWorkflowsInSmallerIntervalsFeatureFlag")
                    .ConfigureAwait(false);
            // The version 2 Accept header is sent only when the server-side feature flag is on;
            // otherwise the request has no extra headers.
            if (isSelectiveReportEnabled)
            {
                headers.Add("Accept", "application/json;version=2");
            }
            var response = await this.restClient.PostAsJsonAsync(url, statuses, headers: headers, authenticationLevel: AuthenticationLevel.Multifactor).ConfigureAwait(false);

            if (response.StatusCode is not HttpStatusCode.Created)
            {
                logger.LogError(
                    "Failed to report status for workflow {WorkflowUuids} from device {DeviceUuid}. StatusCode: {StatusCode}, Operation: {Operations}",
                    workflowStatuses.Select(x => x.WorkflowUuid), deviceUuid, response.StatusCode,
                    workflowStatuses.Select(x => x.Operation));
            }

            return response.StatusCode;
        }

        /// <summary>
        /// Unlike the selective report, this always sends the version 2 Accept header and retries
        /// before returning the final status code.
        /// </summary>
        public async Task<HttpStatusCode> ReportWorkflowFullSampleAsync(System.Guid deviceUuid,
            IReadOnlyCollection<WorkflowStatusReportingModel> workflowStatuses)
        {
            IEnumerable<WorkflowStatusReportingModel> statuses = new List<WorkflowStatusReportingModel>(workflowStatuses);
            statuses = await HandleStepStatusInfo(statuses).ConfigureAwait(false);

            var url = string.Format(WorkflowStatusUrl, helper.GetServerName(), deviceUuid.ToString());
            var headers = new Dictionary<string, string> { { "Accept", "application/json;version=2" } };

            // The retry callbacks only log the delay and attempt number; the delays themselves
            // come from HubRetryPolicy.
            AsyncRetryPolicy<HttpResponseMessage> requestTransientErrorsWaitMore = HubRetryPolicy.GetTransientRetryPolicyWithMoreWaitTime(
                (result, timespan, retryAttempt, context) => {
                    logger.LogWarning(
                        "Send workflow status V2 failed with status '{StatusCode}' for url '{Url}'. Delaying for {Delay}ms, then making retry {RetryAttempt}.",
                        result.Result?.StatusCode, url, timespan.TotalMilliseconds, retryAttempt);
                    return Task.CompletedTask;
                }
            );
            AsyncRetryPolicy<HttpResponseMessage> requestTooManyRequestsError = HubRetryPolicy.GetTooManyRequestsRetryPolicy(
                (result, timespan, retryAttempt, context) => {
                    logger.LogWarning(
                        "Send workflow status V2 failed with status '{StatusCode}' for url '{Url}'. Delaying for {Delay}ms, then making retry {RetryAttempt}.",
                        result.Result.StatusCode, url, timespan.TotalMilliseconds, retryAttempt);
                    return Task.CompletedTask;
                }
            );

            // The transient policy is the outer policy and wraps the too-many-requests policy. A
            // call that keeps getting 429s is first retried by the inner policy before the outer
            // one can see the result.
            var response = await requestTransientErrorsWaitMore.WrapAsync(requestTooManyRequestsError)
                .ExecuteAsync(() => restClient.PostAsJsonAsync(url, statuses, headers: headers, authenticationLevel: AuthenticationLevel.Multifactor))
                .ConfigureAwait(false);

            // This check sees only the result after every retry has been used.
            if (response.StatusCode is not HttpStatusCode.Created)
            {
                logger.LogError("Failed to report status for workflows {@WorkflowUuids} from device {DeviceUuid}. StatusCode: {StatusCode}", statuses.Select(x=> x.WorkflowUuid), deviceUuid, response.StatusCode);
            }

            return response.StatusCode;
        }

        private IEnumerable<WorkflowStatusReportingModel> PopulateReasonField(IEnumerable<WorkflowStatusReportingModel> workflowStatuses)
        {
            // Null workflow entries are skipped. Reason is set only on steps that have StatusInfo,
            // and other steps keep whatever Reason they had.
            foreach (var workflow in workflowStatuses.Where(s => s != null))
            {
                foreach (var step in workflow.Steps.Where(step => step.StatusInfo != null))
                {
                    // StatusInfo is serialized as JSON so older servers still get the status
                    // details as text within the length limit.
                    step.Reason = JsonConvert.SerializeObject(step.StatusInfo).TrucateDataWithPadding(MaxLengthOfReasonField, PaddingCharacters);
                }
            }
            return workflowStatuses;
        }

        private async Task<IEnumerable<WorkflowStatusReportingModel>> HandleStepStatusInfo(IEnumerable<WorkflowStatusReportingModel> workflowStatuses)
        {
            //get server version
            var serverVersion = await helper.GetServerVersionAsync().ConfigureAwait(false);

            //if feature is not supported, we need to populate reason field with StatusInfo also
            if (!helper.IsFeatureSupportedOnServer(serverVersion, "22.06.0.0"))
            {
                workflowStatuses = PopulateReasonField(workflowStatuses);
            }
            // Step logs are forwarded for every post, whatever the server version, and before the
            // status request is made.
            await this.handleWorkflowStepLog.SendWorkflowStepLogAsync(workflowStatuses.ToList()).ConfigureAwait(false);
            return workflowStatuses;
        }
    }
}
