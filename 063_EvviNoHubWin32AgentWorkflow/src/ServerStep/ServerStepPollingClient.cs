/*
 * Fetches the server-side step statuses of one workflow for this device over HTTPS, with retries,
 * and wraps the outcome in a Result. GetAsync builds the URL from the device settings, asks for
 * version 2 JSON, adds If-Modified-Since when a previous refresh time is given, and sends the GET
 * through a Polly retry policy. A 304 gives an Ok result with an empty model, and a success status
 * gives the deserialized model. Any other status, or any exception, gives a Fail result with an
 * empty model. The two model classes map the snake_case JSON fields.
 */
using LanvaRen.UEM.WorkflowEngine;
using VELVEREN.Win32.Unified.Rest;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Polly;
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using EvviNo.Hub.Device.Management.Models;
using EvviNo.Hub.Win32Agent.Common;
using EvviNo.Hub.Win32Agent.Common.FuncResult;
using EvviNo.Hub.Win32Agent.Common.Rest;
using EvviNo.Hub.Win32Agent.Common.Serializer;

namespace EvviNo.Hub.Win32Agent.Workflow.ServerStep
{
    public class ServerStepPollingClient : IServerStepPollingClient
    {
        /// <summary>
        /// Placeholder {0} takes the device id and {1} takes the workflow uuid.
        /// </summary>
        private const string WorkflowServerStepStatusUrl = "devicesgateway/devices/{0}/workflows/{1}/status";
        private const string IfModifiedSince = "If-Modified-Since";
        private const string AcceptKey = "Accept";
        private const string AcceptValueV2 = "application/json;version=2";
        /// <summary>
        /// With 3 retries and base 2, the delays are 2^1 = 2s, 2^2 = 4s and 2^3 = 8s, so there are
        /// at most four requests and 14 seconds of waiting.
        /// </summary>
        private const int RetryAttempts = 3;
        private const int RetryTimeSpan = 2;
        private readonly IUemSecureRestClient restClient;
        private readonly ILogger<ServerStepPollingClient> logger;

        /// <summary>
        /// Constructor to inject the secure rest client
        /// </summary>
        /// <param name="restClient"></param>
        /// <param name="logger"></param>
        public ServerStepPollingClient(IUemSecureRestClient restClient, ILogger<ServerStepPollingClient> logger)
        {
            this.restClient = restClient;
            this.logger = logger;
        }

        public async Task<Result<ServerStepPollingResponseModel>> GetAsync(Guid workflowUuid, DeviceSettings deviceSettings, DateTimeOffset? lastRefreshTime)
        {
            try
            {
                var url = new UriBuilder("https://", deviceSettings.HostName);
                url.Path = string.Format(WorkflowServerStepStatusUrl, deviceSettings.DeviceId, workflowUuid);

                var headers = new Dictionary<string, string>
                {
                    {AcceptKey, AcceptValueV2}
                };
                // The "o" format gives a round-trip ISO 8601 timestamp that includes the offset.
                if (lastRefreshTime != null)
                {
                    headers.Add(IfModifiedSince, lastRefreshTime?.ToString("o"));
                }

                // Retries only on 500, 503 and 504 responses, and on a TaskCanceledException
                // (thrown or nested) whose token was not cancelled, as happens with a timeout.
                // Other statuses such as 404 return after the first attempt.
                var policy = Policy
                                .HandleResult<System.Net.Http.HttpResponseMessage>(message => message.StatusCode == HttpStatusCode.InternalServerError
                                    || message.StatusCode == HttpStatusCode.GatewayTimeout
                                    || message.StatusCode == HttpStatusCode.ServiceUnavailable)
                                .OrInner<TaskCanceledException>(ex => !ex.CancellationToken.IsCancellationRequested)
                                .WaitAndRetryAsync(
                                    RetryAttempts,
                                    retryAttempt => TimeSpan.FromSeconds(Math.Pow(RetryTimeSpan, retryAttempt)),
                                    (result, timespan, retryAttempt, context) =>
                                    {
                                        logger.LogWarning("Getting workflow server step status failed with status '{StatusCode}'. Delaying for {Delay}ms, then making retry {RetryAttempt}.", result.Result?.StatusCode, timespan.TotalMilliseconds, retryAttempt);
                                        // Disposes the failed response before the next attempt;
                                        // Result is null when the retry was caused by an
                                        // exception.
                                        result.Result?.Dispose();
                                    });

                // When the retries run out, the last retryable response, such as a 503, is
                // returned rather than thrown and reaches the error log below; using disposes
                // whichever response comes back.
                using var response = await policy.ExecuteAsync(() => restClient.GetAsync(url.ToString(), headers: headers)).ConfigureAwait(false);
                // The body is read before the status checks so the error log can include it.
                string content = response.Content == null
                                 ? string.Empty
                                 : await response.Content.ReadAsStringAsync().ConfigureAwait(false);

                // Checked before IsSuccessStatusCode because 304 is not in the 2xx range; the
                // empty model has null Steps and null StatusUpdatedOn.
                if (response.StatusCode == HttpStatusCode.NotModified)
                    return Result.Ok(new ServerStepPollingResponseModel());

                if (response.IsSuccessStatusCode)
                {
                    var jsonSerializer = new Common.Serializer.JsonSerializer();
                    // A deserialization exception is caught below and becomes a Fail result.
                    return Result.Ok(jsonSerializer.Deserialize<ServerStepPollingResponseModel>(content));
                }

                logger.LogError("Getting workflow server step status failed with status '{StatusCode}' and the content is '{Content}'.", response.StatusCode, content);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Workflow server step status fetch failed for workflow : {@WorkflowUuid}", workflowUuid);
            }
            // Reached both for non-success statuses and for exceptions; both carry an empty model.
            return Result.Fail(new ServerStepPollingResponseModel());
        }
    }

    public class ServerStepPollingResponseModel
    {
        /// <summary>
        /// Stays null when the field is missing from the JSON, as in the empty model built for 304
        /// and failures.
        /// </summary>
        [JsonProperty("status_updated_on")]
        public DateTimeOffset? StatusUpdatedOn { get; set; }

        [JsonProperty("steps")]
        public IEnumerable<ServerStepStatusResponseModel> Steps { get; set; }
    }

    public class ServerStepStatusResponseModel
    {
        [JsonProperty("step_name")]
        public string StepName { get; set; }

        [JsonProperty("status")]
        public WorkflowStepStatus StepStatus { get; set; }

        [JsonProperty("next_step")]
        public string NextStep { get; set; }
    }
}
