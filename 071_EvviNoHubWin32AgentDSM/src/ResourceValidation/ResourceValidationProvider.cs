/*
 * Asks the server's devicesgateway resource validation endpoint whether each requested resource
 * may proceed, and maps the reply to ResourceValidationResponse items. ValidateResourceAsync
 * resolves the server name and wraps the list from PostArpStatusRequestAsync in an Ok result.
 * PostArpStatusRequestAsync POSTs the request list through a Polly retry wrap and handles three
 * replies: 200, the multi-status code (via HandleMultiStatusResponseAsync), and a Forbidden reply
 * whose errorCode marks ARP as disabled for DSM flows. Any other outcome is logged and yields an
 * empty list, which still arrives wrapped as Ok.
 */
using LanvaRen.UEM.DesiredStateManagement.Entity.ResourceValidation;
using LanvaRen.UEM.DesiredStateManagement.Provider.ResourceValidation;
using LanvaRen.UEM.DesiredStateManagement.Result;
using LanvaRen.UEM.DesiredStateManagement.Result.Generic;
using VELVEREN.Win32.Unified.Rest;
using VELVEREN.Win32.Utilities.GenericHelper;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using EvviNo.Hub.Win32Agent.Common.Polly;
using EvviNo.Hub.Win32Agent.Common.Rest;
using EvviNo.Hub.Win32Agent.Common.Util;
using EvviNo.Hub.DeviceManagementResources.ResourceValidation.Entities;

namespace EvviNo.Hub.Win32Agent.DSM.ResourceValidation
{
    public class ResourceValidationProvider : IResourceValidationProvider
    {
        private readonly IUemSecureRestClient restClient;

        private readonly IHelper helper;
        private readonly ILogger<ResourceValidationProvider> logger;


        public ResourceValidationProvider(IUemSecureRestClient restClient, IHelper helper, ILogger<ResourceValidationProvider> logger)
        {
            Enforce.NotNull(restClient, nameof(restClient));
            Enforce.NotNull(helper, nameof(helper));
            Enforce.NotNull(logger, nameof(logger));
            this.restClient = restClient;
            this.helper = helper;
            this.logger = logger;
        }

        /// <summary>
        /// Fail is returned only when an exception reaches this catch. Since
        /// PostArpStatusRequestAsync catches its own exceptions, that means the server name lookup
        /// or its whitespace check.
        /// </summary>
        public async Task<Result<List<ResourceValidationResponse>>> ValidateResourceAsync(Guid deviceUuid, Guid tenantUuid, List<ResourceValidationRequest> resourceValidationRequest)
        {
            try
            {
                var hostname = this.helper.GetServerName();
                Enforce.NotNullOrWhitespace(hostname, nameof(hostname));
                return Result<List<ResourceValidationResponse>>.Ok(await PostArpStatusRequestAsync(hostname, deviceUuid, resourceValidationRequest).ConfigureAwait(false));
            }
            catch (Exception e)
            {
                // The {@ValidationRequest} placeholder destructures the whole request list into
                // the log entry.
                logger.LogError(e, "Validation response failed for request {@ValidationRequest} : ", resourceValidationRequest);
            }
            // The Fail result carries an empty list, not null, together with an
            // InternalServerError code.
            return Result<List<ResourceValidationResponse>>.Fail(new List<ResourceValidationResponse>(), new ErrorInformation(ResultErrorCode.InternalServerError, "Exception occured while fetching resource validation information"));
        }

        private async Task<List<ResourceValidationResponse>> PostArpStatusRequestAsync(string hostName, Guid deviceUuid, List<ResourceValidationRequest> resourceValidationRequest)
        {

            // The string.Format yields
            // "/devicesgateway/devices/{deviceUuid}/resources/validation", and the hostname is
            // inserted verbatim ahead of it.
            var url = $"https://{hostName}{string.Format("/devicesgateway/devices/{0}/resources/validation", deviceUuid)}";

            // The response is declared outside the try so the finally can dispose it on every
            // branch. It stays null if ExecuteAsync throws, hence the null-conditional Dispose.
            HttpResponseMessage response = null;
            try
            {
                // The retry callback only logs. The status is null when the failed attempt threw
                // instead of returning a response.
                var polly = HubRetryPolicy.GetTransientAndTooManyRequestsRetryPolicyWrap((result, timespan, retryAttempt, context) =>
                {
                    logger.LogWarning(
                        "Checking for ARP statuses failed with status '{@StatusCode}' for url '{@Url}'. Delaying for {@Delay}ms, then making retry {@RetryAttempt}.",
                        result?.Result?.StatusCode,
                        url,
                        timespan.TotalMilliseconds,
                        retryAttempt);
                    return Task.CompletedTask;
                });

                // The delegate rebuilds the headers and re-posts the full request list on each
                // attempt.
                response = await polly.ExecuteAsync(() =>
                {
                    var requestHeaders = new Dictionary<string, string>
                    {
                        { "Accept", "application/json" }
                    };
                    return this.restClient.PostAsJsonAsync(url, resourceValidationRequest, headers: requestHeaders);
                }).ConfigureAwait(false);


                if (response.StatusCode == HttpStatusCode.OK)
                {

                    // On 200, the body is deserialized straight into the response list and
                    // returned as the server sent it.
                    var statusResponse = await response.ReadAsJsonAsync<List<ResourceValidationResponse>>().ConfigureAwait(false);

                    logger.LogDebug("ARP check returned response for {@Url} with  content {@Content}", url, statusResponse);

                    return statusResponse;
                }
                else if (response.StatusCode == (HttpStatusCode)ApiCodeConstants.MultiStatusResponseCode)
                {
                    var statusResponse = await HandleMultiStatusResponseAsync(url, response).ConfigureAwait(false);
                    return statusResponse;
                }
                else
                {
                    // The body is read only for diagnostics and the Forbidden check below, and
                    // becomes an empty string when there is no content.
                    var content = response.Content != null ? await response.Content.ReadAsStringAsync().ConfigureAwait(false) : string.Empty;
                    if (response.StatusCode == HttpStatusCode.Forbidden && !String.IsNullOrWhiteSpace(content))
                    {
                        // Content that is not valid JSON makes DeserializeObject throw. That
                        // exception is caught below and the method returns an empty list.
                        dynamic obj = JsonConvert.DeserializeObject(content);
                        if (obj != null && obj.errorCode == (int)ApiCodeConstants.ArpDisabledForDsmFlowCode)
                        {
                            logger.LogInformation("ARP is disabled for flows via DSM. Proceeding to uninstall the applications.");
                            // Every requested resource is mapped to NOT_ALLOWED, in request order.
                            // For example, three requests yield three NOT_ALLOWED responses
                            // carrying their own ResourceUuids.
                            return resourceValidationRequest.Select(r => new ResourceValidationResponse() { Action = ResourceValidationAction.NOT_ALLOWED, ResourceUuid = r.ResourceUuid }).ToList();
                        }

                        // A Forbidden reply with any other errorCode is logged here and again by
                        // the general error log below.
                        logger.LogError("ARP is forbidden with status '{@StatusCode}' and content '{@Content}'.", response.StatusCode, content);
                    }


                    // The message reads "no response" when the body was blank. Execution then
                    // falls through to the empty-list return.
                    logger.LogError("ARP failed with status '{@StatusCode}' and content '{@Content}'.", response.StatusCode, string.IsNullOrWhiteSpace(content) ? "no response" : content);
                }
            }
            catch (Exception e)
            {
                logger.LogError(e, "ARP check failed for url: {@Url}.", url);
            }
            finally
            {
                response?.Dispose();
            }
            // Every path that did not return a list above ends here with an empty list.
            return new List<ResourceValidationResponse>() { } ;
        }

        /// <summary>
        /// Accepted resources are copied as sent, and each fault is appended after them using its
        /// RequestItem as the ResourceUuid. Application-not-found faults become NOT_ALLOWED, and
        /// any other error code becomes ALLOWED. For example, two accepted items plus one not-found
        /// fault and one other fault give four responses: the two accepted, then NOT_ALLOWED, then
        /// ALLOWED. If AcceptedResources or Faults is null, the resulting exception is caught by
        /// the caller, which then returns an empty list.
        /// </summary>
        private async Task<List<ResourceValidationResponse>> HandleMultiStatusResponseAsync(string url, HttpResponseMessage response)
        {
            var statusResponse = await response.ReadAsJsonAsync<ResourceValidationMultiStatusResponse>().ConfigureAwait(false);
            logger.LogDebug("ARP check returned response for {@Url} with  content {@Content}", url, statusResponse);
            List<ResourceValidationResponse> responses = new List<ResourceValidationResponse>();
            responses.AddRange(statusResponse.AcceptedResources.ToList());
            foreach (var faultItem in statusResponse.Faults)
            {
                if (faultItem.ErrorCode == (int)ApiCodeConstants.ApplicationNotFoundErrorCode)
                    responses.Add(new ResourceValidationResponse() { Action = ResourceValidationAction.NOT_ALLOWED, ResourceUuid = faultItem.RequestItem });
                else
                    responses.Add(new ResourceValidationResponse() { Action = ResourceValidationAction.ALLOWED, ResourceUuid = faultItem.RequestItem });
            }
            return responses;
        }
    }
}
