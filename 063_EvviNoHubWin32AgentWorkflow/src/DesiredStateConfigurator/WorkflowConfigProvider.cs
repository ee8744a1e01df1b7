/*
 * Fetches one workflow's configuration bundle from the devices gateway over HTTPS and turns its
 * trigger list into WorkflowTrigger entries. ProvideAsync builds the URL from the device settings
 * and retries transient failures through a Polly policy. It then deserializes the body and maps
 * each trigger through ToEnum, which matches EnumMember values, and AddEventTrigger, which expands
 * event triggers. An error status, a parse error or an exception is logged, and the method returns
 * null instead of throwing.
 */
using LanvaRen.UEM.WorkflowEngine.Entity;
using VELVEREN.Win32.Agent.Entity.Workflow;
using VELVEREN.Win32.Unified.Rest;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Polly;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using EvviNo.Hub.Device.Management.Models;
using EvviNo.Hub.Win32Agent.Common.Rest;
using EvviNo.Hub.Win32Agent.Common.Serializer;
using JsonSerializer = EvviNo.Hub.Win32Agent.Common.Serializer.JsonSerializer;
using EvviNo.Hub.Win32Agent.Common.Util;
using EvviNo.Hub.Win32Agent.Workflow.Entities;

namespace EvviNo.Hub.Win32Agent.Workflow.DesiredStateConfigurator
{
    public class WorkflowConfigProvider : IWorkflowConfigProvider
    {
        /// <summary>
        /// The four placeholders are filled in order with the user id, device id, workflow id and
        /// config bundle id.
        /// </summary>
        private const string WORKFLOW_CONFIG_FETCH_URL = "/devicesgateway/users/{0}/devices/{1}/workflows/{2}/config/{3}";
        /// <summary>
        /// Retries wait 2^attempt seconds: 2, 4 and then 8 seconds. A call therefore makes at most
        /// four requests.
        /// </summary>
        private const int RetryAttempts = 3;
        private const int RetryTimeSpan = 2;
        private readonly IUemSecureRestClient restClient;
        private readonly Microsoft.Extensions.Logging.ILogger<WorkflowDefinitionProvider> logger;

        public WorkflowConfigProvider(IUemSecureRestClient restClient, Microsoft.Extensions.Logging.ILogger<WorkflowDefinitionProvider> logger)
        {
            Enforce.NotNull(restClient, nameof(restClient));
            this.restClient = restClient;
            this.logger = logger;
        }

        public async Task<WorkflowConfig> ProvideAsync(Guid workflowUuid, Guid configBundleId, DeviceSettings deviceSettings)
        {
            try
            {
                var url = UrlHelper.BuildUrlWithPort(deviceSettings.HostName, UrlHelper.Scheme_HTTPS);
                // Guid.Parse throws on a malformed user or device id, and the catch below turns
                // that into a null result.
                url.Path = string.Format(WORKFLOW_CONFIG_FETCH_URL, Guid.Parse(deviceSettings.UserUuid), Guid.Parse(deviceSettings.DeviceId), workflowUuid, configBundleId);

                // The response is disposed when the method leaves this scope, so its content is
                // read before returning. Only 500, 503 and 504 responses and HttpClient timeouts
                // are retried; a timeout shows up as a TaskCanceledException whose token was not
                // cancelled. Any other status is returned unchanged after the first attempt.
                using var response = await Policy
                    .HandleResult<HttpResponseMessage>(message => message.StatusCode == HttpStatusCode.InternalServerError
                       || message.StatusCode == HttpStatusCode.GatewayTimeout
                       || message.StatusCode == HttpStatusCode.ServiceUnavailable)
                    .OrInner<TaskCanceledException>(ex => !ex.CancellationToken.IsCancellationRequested) // Polly doesn't retry on HttpClient's timeout (HttpClient.Timeout).
                    .WaitAndRetryAsync(RetryAttempts, retryAttempt => TimeSpan.FromSeconds(Math.Pow(RetryTimeSpan, retryAttempt)), (result, timespan, retryAttempt, context) =>
                    {
                        logger.LogWarning("Getting workflow definitions failed with status '{StatusCode}'. Delaying for {Delay}ms, then making retry {RetryAttempt}.", result.Result?.StatusCode, timespan.TotalMilliseconds, retryAttempt);
                    })
                    .ExecuteAsync(() => this.restClient.GetAsync(url.ToString()));

                // A null Content is replaced by an empty string before the status check.
                var content = response.Content == null ? string.Empty : await response.Content.ReadAsStringAsync().ConfigureAwait(false);

                if (response.IsSuccessStatusCode)
                {
                    // If the deserialized model or its Triggers list is null, the loop below
                    // throws and the catch returns null.
                    var configModel = new JsonSerializer().Deserialize<ConfigFetchModel>(content);
                    var workflowConfig = new WorkflowConfig { WorkflowUuid = workflowUuid, ConfigBundleId = configBundleId };
                    var triggers = new List<WorkflowTrigger>();

                    foreach (var item in configModel.Triggers)
                    {
                        // An unknown trigger type string makes ToEnum throw, which discards the
                        // whole config instead of skipping only that trigger.
                        var triggerType = ToEnum<TriggerType>(item.Type);

                        // A recognised type that matches none of the three branches adds no
                        // trigger.
                        if (triggerType == TriggerType.Event)
                        {
                            var events = AddEventTrigger(item);
                            if (events.Any())
                            {
                                triggers.AddRange(events);
                            }
                        }
                        else if (triggerType == TriggerType.Schedule)
                        {
                            triggers.Add(new WorkflowTrigger
                            {
                                TriggerType = TriggerType.Schedule,
                                ScheduleTriggerValueInMins = item.ScheduleTriggerValueInMins
                            });
                        }
                        else if (triggerType == TriggerType.ScheduleAndEvent)
                        {
                            // A ScheduleAndEvent trigger becomes its event entries followed by one
                            // separate Schedule entry, so one source trigger can produce several
                            // WorkflowTriggers.
                            var events = AddEventTrigger(item);
                            if (events.Any())
                            {
                                triggers.AddRange(events);
                            }

                            triggers.Add(new WorkflowTrigger
                            {
                                TriggerType = TriggerType.Schedule,
                                ScheduleTriggerValueInMins = item.ScheduleTriggerValueInMins
                            });
                        }
                    }

                    // If no trigger produced an entry, an empty list is stored rather than null.
                    workflowConfig.Triggers = triggers;

                    return workflowConfig;
                }
                else
                {
                    // The error branch logs the response text together with its status before
                    // falling through to return null.
                    var stringContent = await response.Content.ReadAsStringAsync();
                    this.logger.LogError("Workflow Config fetch failed with status '{StatusCode}' and the content is '{Content}'.", response.StatusCode, stringContent);
                }
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Workflow config fetch failed for workflow {WorkflowUuid} for {ConfigUuid}.", workflowUuid, configBundleId);
            }

            // This line is reached after an error status or any caught exception, so callers must
            // treat null as a failed fetch.
            return null;
        }

        /// <summary>
        /// Matches str against each member's EnumMember value rather than its member name, ignoring
        /// case.
        /// </summary>
        private static T ToEnum<T>(string str)
        {
            var enumType = typeof(T);

            foreach (var name in Enum.GetNames(enumType))
            {
                // Every member of T must carry exactly one EnumMemberAttribute, since Single
                // throws on zero or several; a null Value also throws when compared.
                var attr = (EnumMemberAttribute[])enumType.GetField(name).GetCustomAttributes(typeof(EnumMemberAttribute), inherit: true);

                if (attr.Single().Value.Equals(str, StringComparison.OrdinalIgnoreCase))
                {
                    return (T)Enum.Parse(enumType, name);
                }
            }

            // When no member matches, this throws, and the caller's catch turns it into a null
            // config.
            throw new Exception("Could not parse value : " + str);
        }

        /// <summary>
        /// Builds one Event trigger for each listed event name and attaches the device state change
        /// events only to DeviceStateChange entries. A DeviceStateChange entry that has no such
        /// events is left out. If the TriggerEvent list itself is null, the loop throws.
        /// </summary>
        private List<WorkflowTrigger> AddEventTrigger(WorkflowTriggerResponseModel model)
        {
            var dynamicStateEvents = new List<WorkflowTrigger>();

            foreach (var triggerEvent in model.TriggerEvent)
            {
                var triggerEventValue = ToEnum<TriggerEvent>(triggerEvent);
                WorkflowTrigger dynamicStateEvent = new WorkflowTrigger();

                if (triggerEventValue == TriggerEvent.DeviceStateChange)
                {
                    if (model.DeviceStateChangeEvents == null)
                    {
                        // When TriggerEvent is DEVICE_STATE_CHANGED remote then DeviceStateChangeEvents shall not be null.
                        // This operation is not supported.
                        // This has been observed when Agent is doing launcher update so ignoring here.
                        continue;
                    }

                    dynamicStateEvent.TriggerType = TriggerType.Event;
                    dynamicStateEvent.TriggerEventValue = triggerEventValue;
                    // ToList makes the trigger hold its own list instead of the model's sequence.
                    var dynamicStateEventValues = model.DeviceStateChangeEvents.ToList();
                    dynamicStateEvent.DeviceStateEvents = dynamicStateEventValues;
                }
                else
                {
                    dynamicStateEvent.TriggerType = TriggerType.Event;
                    dynamicStateEvent.TriggerEventValue = triggerEventValue;
                }

                dynamicStateEvents.Add(dynamicStateEvent);
            }

            return dynamicStateEvents;
        }
    }
}
