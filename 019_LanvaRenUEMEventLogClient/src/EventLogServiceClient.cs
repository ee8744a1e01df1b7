/*
 * Sends HTTP queries to an event log service (search, count, device-action search, paged reports,
 * syslog cache clearing) and publishes events in bulk through an ingestion client. Each HTTP
 * method gets a bearer token from the caller's delegate, runs DoRequest inside a Polly retry
 * policy, counts the final status code in telemetry and maps the body into a response object that
 * carries the status and a success flag. Publishing runs ValidateEvents, then TransformEvents,
 * then one bulk post, and records per-event failures in a single BulkEventResponse. Report calls
 * go through DoPitRequestImplment, which adds an outer loop for 429 responses on top of the export
 * retry policy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.ExceptionServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using LanvaRen.UEM.EventLog.Client.Extension;
using LanvaRen.UEM.EventLog.Client.Request;
using LanvaRen.UEM.EventLog.Client.Request.PointInTime;
using LanvaRen.UEM.EventLog.Client.Response;
using LanvaRen.UEM.IngestionService.Client;
using LanvaRen.UEM.IngestionService.Client.Request;
using LanvaRen.UEM.IngestionService.Client.Response;
using LanvaRen.UEM.SchemaRegistry.V1.Uem;
using LanvaRen.UEM.Telemetry;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;
using Polly;

namespace LanvaRen.UEM.EventLog.Client
{
    using EventLog = LanvaRen.UEM.SchemaRegistry.V1.Uem.EventLog;
    using ErrorResponse = LanvaRen.UEM.EventLog.Client.Response.ErrorResponse;

    /// <summary>
    /// One class serves the read, point-in-time, write and cache interfaces. HTTP calls use
    /// createClientFunc with the two retry policies, and publishing uses ingestionClient with
    /// validator. Which of these are set depends on the constructor used.
    /// </summary>
    public class EventLogServiceClient : IEventLogServiceClient, IEventLogServiceReadClient,
        IEventLogServiceReadClientPointInTime, IEventLogServiceWriteClient, ISysLogCacheClient
    {
        /// <summary>
        /// Passed as the endpoint name of every IngestionBulkRequest built in the private
        /// PublishEventsAsync.
        /// </summary>
        private const string IngestionEndpoint = "EventLogService";
        private const string EventLogSearchRequestPath = "/event-log/v1/events/search";
        /// <summary>
        /// The {0} slot is filled with the device Guid through string.Format, so it appears in the
        /// default hyphenated Guid form.
        /// </summary>
        private const string DeviceActionEventsSearchRequestPath = "/event-log/v1/device-action-events/search/{0}";
        private const string EventLogCountRequestPath = "/event-log/v1/events/count";
        private const string SysLogClearCacheRequestPath = "/syslog/v1/cache";

        /// <summary>
        /// Used only by the private PublishEventsAsync to post the bulk request.
        /// </summary>
        private readonly IIngestionClient ingestionClient;
        /// <summary>
        /// Shared by search, count, device-action search and cache clearing; built in the
        /// constructor that takes only createClientFunc.
        /// </summary>
        private readonly IAsyncPolicy<HttpResponseMessage> retryPolicy;
        /// <summary>
        /// Used only for report requests inside DoPitRequestImplment, where the outer 429 loop adds
        /// more attempts on top of it.
        /// </summary>
        private readonly IAsyncPolicy<HttpResponseMessage> exportRetryPolicy;
        /// <summary>
        /// Checked for each event in ValidateEvents; events it rejects are never transformed or
        /// sent.
        /// </summary>
        private readonly IValidator validator;

        /// <summary>
        /// Called once per HTTP attempt in DoRequest, so every retry gets its client from this
        /// factory.
        /// </summary>
        private readonly Func<HttpClient> createClientFunc;


        /// <summary>
        /// When empty, DoRequest sends relative paths and relies on the client from
        /// createClientFunc to resolve them.
        /// </summary>
        private readonly string baseUrl;
        /// <summary>
        /// Sent as the User-Agent header only when non-empty.
        /// </summary>
        private readonly string userAgent;

        private const string EventLogReportsPath = "/event-log/v1/events/report";
        /// <summary>
        /// Carries a query string, which is kept when DoRequest combines it with baseUrl.
        /// </summary>
        private const string EventLogReportsLitePath = "/event-log/v1/events/report?is_lite=true";

        /// <summary>
        /// Chains to the factory constructor first, so the retry policies exist, then adds the
        /// validator and ingestion client needed for publishing.
        /// </summary>
        internal EventLogServiceClient(IIngestionClient ingestionClient, Func<HttpClient> createClientFunc) :
            this(createClientFunc)
        {
            this.validator = new Validator();
            this.ingestionClient = ingestionClient;
        }

        /// <summary>
        /// Same as the two-argument form but also sets baseUrl and userAgent, which DoRequest
        /// applies to every HTTP request.
        /// </summary>
        internal EventLogServiceClient(IIngestionClient ingestionClient, Func<HttpClient> createClientFunc,
            string baseUrl, string userAgent)
            : this(createClientFunc)
        {
            this.validator = new Validator();
            this.ingestionClient = ingestionClient;
            this.baseUrl = baseUrl;
            this.userAgent = userAgent;
        }

        // a set which contains errorCodes, which required a short retry
        private List<int> ShortRetryRequestSet = new List<int>() { 3001, 3002, 3003 };
        /// <summary>
        /// Upper bound for the outer loop in DoPitRequestImplment. With counter starting at 1,
        /// report requests get at most two passes through the export retry policy.
        /// </summary>
        private int maxRetryCount = 2;

        internal EventLogServiceClient(Func<HttpClient> createClientFunc)
        {
            // Both policies below treat the same statuses as transient and differ only in retry
            // count and delay.
            this.createClientFunc = createClientFunc;

            // Retries status codes of 500 and above, plus 429, 408 and 0. Other 4xx codes are
            // returned at once. Up to 3 extra attempts, 1 second apart, so a call takes
            // at most four requests and about 3 seconds of waiting.
            this.retryPolicy = Policy.HandleResult<HttpResponseMessage>(response =>
                {
                    // [4xx except 429, 408] => permanent errors
                    var statusCode = (int)response.StatusCode;

                    // 408 => RequestTimeout // 429 => TooManyRequests
                    return statusCode >= 500 ||
                           statusCode == 429 ||
                           response.StatusCode == HttpStatusCode.RequestTimeout ||
                           statusCode == 0;
                })
                .WaitAndRetryAsync(3, t => TimeSpan.FromSeconds(1));

            // Same transient-status rule as retryPolicy, but with up to 5 extra attempts 2 seconds
            // apart: at most six requests and about 10 seconds of waiting per call.
            this.exportRetryPolicy = Policy.HandleResult<HttpResponseMessage>(response =>
                    {
                        // [4xx except 429, 408] => permanent errors
                        var statusCode = (int)response.StatusCode;

                        // 408 => RequestTimeout // 429 => TooManyRequests
                        return statusCode >= 500 ||
                               statusCode == 429 ||
                               response.StatusCode == HttpStatusCode.RequestTimeout ||
                               statusCode == 0;
                    })
                    .WaitAndRetryAsync(5, t => TimeSpan.FromSeconds(2));
        }

        /// <summary>
        /// Sets up HTTP reads with an absolute base address and agent string; without an ingestion
        /// client and validator this instance cannot publish.
        /// </summary>
        internal EventLogServiceClient(Func<HttpClient> createClientFunc,
            string baseUrl, string userAgent) : this(createClientFunc)
        {
            this.baseUrl = baseUrl;
            this.userAgent = userAgent;
        }

        /// <summary>
        /// Leaves the HTTP factory and retry policies unset, so this instance is set up for
        /// PublishEventsAsync, which uses only the ingestion client and validator.
        /// </summary>
        internal EventLogServiceClient(IIngestionClient ingestionClient)
        {
            this.validator = new Validator();
            this.ingestionClient = ingestionClient;
        }

        /// <summary>
        /// The token is fetched once and reused on every retry attempt. The counter records only
        /// the status of the final response after retries.
        /// </summary>
        public async Task<EventLogSearchResponse> SearchEventsAsync(Guid tenantUuid, string correlationId,
            EventLogQuery eventFilter, Func<Task<string>> getAccessTokenFunc, CancellationToken cancellationToken)
        {
            var accessToken = await FetchAccessToken(getAccessTokenFunc);

            var response = await this.retryPolicy.ExecuteAsync(async () =>
                await this.DoRequest(tenantUuid, correlationId, eventFilter, accessToken,
                    EventLogSearchRequestPath, HttpMethod.Post, cancellationToken).ConfigureAwait(false));

            TelemetryBuilder
                .Publisher
                .IncrementCounter("event-log-client.event-log-search-api.count", 1, 1, $"http-status-code:{(int)response.StatusCode}");

            var searchResponse = new EventLogSearchResponse();

            // The body is read before the status check because both branches deserialize it, into
            // the full response on success or into Error otherwise.
            var responseString = await response.Content.ReadAsStringAsync();

            if (response.IsSuccessStatusCode)
            {
                // On success the deserialized object replaces the default one, so the status and
                // success flag must be set after this, as the next lines do.
                searchResponse = JsonConvert.DeserializeObject<EventLogSearchResponse>(responseString);
            }
            else
            {
                searchResponse.Error = JsonConvert.DeserializeObject<ErrorResponse>(responseString);
            }

            // These values come from the HTTP response and overwrite whatever the body held. For
            // example, a 404 is not retried, its body becomes Error and IsSuccessful ends false.
            searchResponse.HttpStatusCode = response.StatusCode;
            searchResponse.IsSuccessful = response.IsSuccessStatusCode;

            return searchResponse;
        }
        /// <summary>
        /// Follows the same token, retry, telemetry and mapping flow as SearchEventsAsync, but
        /// against the count path.
        /// </summary>
        public async Task<EventLogCountResponse> CountEventsAsync(Guid tenantUuid, string correlationId,
            EventLogCountQuery eventFilter, Func<Task<string>> getAccessTokenFunc, CancellationToken cancellationToken)
        {
            var accessToken = await FetchAccessToken(getAccessTokenFunc);

            var response = await this.retryPolicy.ExecuteAsync(async () =>
                await this.DoRequest(tenantUuid, correlationId, eventFilter, accessToken,
                    EventLogCountRequestPath, HttpMethod.Post, cancellationToken).ConfigureAwait(false));

            TelemetryBuilder
                .Publisher
                .IncrementCounter("event-log-client.event-log-count-api.count", 1, 1, $"http-status-code:{(int)response.StatusCode}");

            var countResponse = new EventLogCountResponse();

            var responseString = "";
            // Guards against a response without content before reading it; in that case
            // responseString stays as the initialized value.
            if (response.Content != null){
                responseString = await response.Content.ReadAsStringAsync();
            }
            if (response.IsSuccessStatusCode)
            {
                countResponse = JsonConvert.DeserializeObject<EventLogCountResponse>(responseString);
            }
            else
            {
                countResponse.Error = JsonConvert.DeserializeObject<ErrorResponse>(responseString);
            }

            countResponse.HttpStatusCode = response.StatusCode;
            countResponse.IsSuccessful = response.IsSuccessStatusCode;

            return countResponse;
        }

        /// <summary>
        /// Sends a DELETE with a JSON body listing the organization groups whose syslog
        /// configuration cache is cleared.
        /// </summary>
        public async Task<ClearSysLogConfigCacheResponse> ClearSysLogConfigurationCache(Guid tenantUuid,
            List<Guid> organizationGroupUuids, string correlationId,
            Func<Task<string>> getAccessTokenFunc, CancellationToken cancellationToken)
        {
            var accessToken = await FetchAccessToken(getAccessTokenFunc);
            // The anonymous property name is already snake_case, so the snake-case serializer
            // settings leave it as organization_group_uuids.
            var eventData = new { organization_group_uuids = organizationGroupUuids };
            
            var response = await this.retryPolicy.ExecuteAsync(async () =>
                await this.DoRequest(tenantUuid, correlationId, eventData,
                    accessToken, SysLogClearCacheRequestPath, HttpMethod.Delete, cancellationToken).ConfigureAwait(false));
            
            TelemetryBuilder
                .Publisher
                .IncrementCounter("event-log-client.syslog-cache-api.count", 1, 1, $"http-status-code:{(int)response.StatusCode}");
            
            // Status and success flag are set before any body handling, because a successful
            // response body is never read.
            var responseObj = new ClearSysLogConfigCacheResponse();
            responseObj.HttpStatusCode = response.StatusCode;
            responseObj.IsSuccessful = response.IsSuccessStatusCode;
            
            if (!response.IsSuccessStatusCode)
            {
                // Only a failed response body is parsed, and only into Error.
                var responseObject = await response.Content.ReadAsStringAsync();
                responseObj.Error = JsonConvert.DeserializeObject<ErrorResponse>(responseObject);
            }
                
            return responseObj;
        }

        /// <summary>
        /// Throws only for a null list. Invalid or untransformable events are recorded in the
        /// returned response instead of stopping the call.
        /// </summary>
        public async Task<BulkEventResponse> PublishEventsAsync(IReadOnlyList<EventLog> events, string correlationId,
            Func<Task<string>> getAccessTokenFunc, CancellationToken cancellationToken)
        {
            if (events == null)
            {
                throw new ArgumentNullException(nameof(events));
            }

            // bulkEventResponse is created here and passed through the later steps, so validation,
            // transform and send failures all end up in one object.
            var (bulkEventResponse, validEvents) = this.ValidateEvents(events);

            var ingestionMessageList = this.TransformEvents(bulkEventResponse, validEvents);

            return await PublishEventsAsync(getAccessTokenFunc, bulkEventResponse, ingestionMessageList, correlationId,
                cancellationToken);
        }

        /// <summary>
        /// Same flow as SearchEventsAsync, with the device Guid placed in the request path.
        /// </summary>
        public async Task<DeviceActionEventsSearchResponse> SearchDeviceActionEventsAsync(Guid tenantUuid,
            Guid deviceUuid, string correlationId, DeviceActionEventsSearchCriteria eventFilter,
            Func<Task<string>> getAccessTokenFunc, CancellationToken cancellationToken)
        {
            var accessToken = await FetchAccessToken(getAccessTokenFunc);

            var path = string.Format(DeviceActionEventsSearchRequestPath, deviceUuid);

            var response = await this.retryPolicy.ExecuteAsync(async () =>
                await this.DoRequest(tenantUuid, correlationId, eventFilter, accessToken,
                    path, HttpMethod.Post, cancellationToken).ConfigureAwait(false));

            TelemetryBuilder
                .Publisher
                .IncrementCounter("event-log-client.device-action-events-search-api.count", 1, 1,
                    $"http-status-code:{(int)response.StatusCode}");

            var searchResponse = new DeviceActionEventsSearchResponse();

            var responseString = await response.Content.ReadAsStringAsync();

            if (response.IsSuccessStatusCode)
            {
                searchResponse = JsonConvert.DeserializeObject<DeviceActionEventsSearchResponse>(responseString);
            }
            else
            {
                searchResponse.Error = JsonConvert.DeserializeObject<ErrorResponse>(responseString);
            }

            searchResponse.HttpStatusCode = response.StatusCode;
            searchResponse.IsSuccessful = response.IsSuccessStatusCode;

            return searchResponse;
        }

        /// <summary>
        /// Builds a new HttpRequestMessage on every call. This matters because the retry policy
        /// calls it once per attempt, and an HttpRequestMessage cannot be sent twice by HttpClient.
        /// </summary>
        private async Task<HttpResponseMessage> DoRequest<T>(Guid tenantUuid, string correlationId, T body,
            string accessToken, string path, HttpMethod method, CancellationToken cancellationToken)
        {
            var client = this.createClientFunc.Invoke();
            HttpRequestMessage request;
            if (!string.IsNullOrEmpty(this.baseUrl))
            {
                // Uri resolution with a path starting with "/" replaces any path part of baseUrl
                // and keeps only its scheme, host and port.
                request = new HttpRequestMessage(method, new Uri(new Uri(this.baseUrl), path));
            }
            else
            {
                request = new HttpRequestMessage(method, path);
            }
            // The bearer value is added without header validation, so token formats the typed
            // header parser would reject still pass through.
            request.Headers.TryAddWithoutValidation("Authorization",
                new AuthenticationHeaderValue("Bearer", accessToken).ToString());
            request.Headers.Add("uem-tenant-uuid", tenantUuid.ToString());
            request.Headers.Add("X-Correlation-ID", correlationId);

            if (!string.IsNullOrEmpty(this.userAgent))
            {
                request.Headers.TryAddWithoutValidation("User-Agent", this.userAgent);
            }

            // Every method, including DELETE, gets a JSON body serialized with the shared
            // snake-case settings.
            request.Content = new StringContent(JsonConvert.SerializeObject(body,
                JsonSerializerSettings), Encoding.UTF8, "application/json");

            return await client.SendAsync(request, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Property names are written in snake_case, so a member named OrganizationGroupUuids
        /// serializes as organization_group_uuids, and enums are written as their names instead of
        /// numbers.
        /// </summary>
        private static readonly JsonSerializerSettings JsonSerializerSettings = new JsonSerializerSettings
        {
            ContractResolver = new DefaultContractResolver
            {
                NamingStrategy =
                    new SnakeCaseNamingStrategy
                    {
                    }
            },
            Converters = new JsonConverter[]
            {
                new StringEnumConverter
                {
                }
            }
        };

        /// <summary>
        /// Wraps any exception from the delegate in a new Exception, with the original kept as
        /// InnerException, after counting the failure.
        /// </summary>
        private static async Task<string> FetchAccessToken(Func<Task<string>> getAccessTokenFunc)
        {
            string accessToken;
            try
            {
                accessToken = await getAccessTokenFunc.Invoke();
            }
            catch (Exception e)
            {
                TelemetryBuilder.Publisher.IncrementCounter(
                    "event-log-client.access-token-fetch.failure-count",
                    1, 1, "type:SearchEvents");
                throw new Exception("Unable to fetch access token.", e);
            }

            return accessToken;
        }

        /// <summary>
        /// Sends all transformed messages in a single bulk request. Token failures throw, but send
        /// failures are recorded per event and returned.
        /// </summary>
        private async Task<BulkEventResponse> PublishEventsAsync(Func<Task<string>> getAccessTokenFunc,
            BulkEventResponse bulkEventResponse,
            List<(EventLog, IngestionMessage<EventLog>)> ingestionMessageList, string correlationId,
            CancellationToken cancellationToken)
        {
            // When every event failed validation or transform, it returns without fetching a token
            // or calling the ingestion client.
            if (ingestionMessageList.Count == 0)
            {
                return bulkEventResponse;
            }

            string accessToken = string.Empty;
            try
            {
                accessToken = await getAccessTokenFunc.Invoke();
            }
            catch (Exception e)
            {
                TelemetryBuilder.Publisher.IncrementCounter(
                    "event-log-client.access-token-fetch-failure.count",
                    1, 1, "type:PublishEvents");
                throw new Exception("Unable to fetch access token.", e);
            }

            try
            {
                // Only the ingestion messages are sent. The paired original events are kept for
                // reporting if the send fails.
                var eventBulkRequest = new IngestionBulkRequest<EventLog>(
                    ingestionMessageList.Select(x => x.Item2).ToArray(), accessToken, IngestionEndpoint,
                    correlationId);

                var response =
                    await this.ingestionClient.PostBulkAsync(eventBulkRequest, cancellationToken);
                // The ingestion response is merged into the running result, which already holds
                // validation and transform failures.
                return bulkEventResponse.UpdateWith(response);
            }
            catch (Exception e)
            {
                // Every event in the batch is marked FailedToSend. ExceptionDispatchInfo keeps the
                // original stack trace for whoever rethrows it later.
                bulkEventResponse.AddFailedWithException(ingestionMessageList.Select(x => x.Item1).ToList(),
                    EventErrorCodes.FailedToSend, ExceptionDispatchInfo.Capture(e));
            }

            return bulkEventResponse;
        }

        /// <summary>
        /// Pairs each valid event with its ingestion message, keyed by the event's Uuid string. An
        /// event whose message cannot be built is recorded as FailedToTransform, and the loop
        /// continues with the rest.
        /// </summary>
        private List<(EventLog, IngestionMessage<EventLog>)> TransformEvents(BulkEventResponse bulkEventResponse,
            List<EventLog> validEvents)
        {
            var ingestionMessageList = new List<(EventLog, IngestionMessage<EventLog>)>();
            if (validEvents.Count > 0)
            {
                foreach (var e in validEvents)
                {
                    try
                    {
                        ingestionMessageList.Add((e, new IngestionMessage<EventLog>(e.Uuid.ToString(), e,
                            e.GetCorrelationId())));
                    }
                    catch (Exception e1)
                    {
                        bulkEventResponse.AddFailedWithException(e, EventErrorCodes.FailedToTransform,
                            ExceptionDispatchInfo.Capture(e1));
                    }
                }
            }

            return ingestionMessageList;
        }

        /// <summary>
        /// Sets the total to the full input count before checking any event, so the total includes
        /// events that fail at any later step.
        /// </summary>
        private (BulkEventResponse, List<EventLog>) ValidateEvents(IReadOnlyList<EventLog> events)
        {
            var bulkEventResponse = new BulkEventResponse();
            var validEvents = new List<EventLog>();
            bulkEventResponse.WithTotal(events.Count);

            foreach (var e in events)
            {
                try
                {
                    // Only the validity flag of the validator's tuple is used; the second element
                    // is discarded.
                    var (isValid, _) =
                        this.validator.Validate(e);
                    if (!isValid)
                    {
                        bulkEventResponse.AddFailed(e, EventErrorCodes.ValidationFailed);
                    }
                    else
                    {
                        validEvents.Add(e);
                    }
                }
                catch (Exception exception)
                {
                    // A validator that throws is treated like a rejection, using the same
                    // ValidationFailed code plus the captured exception.
                    bulkEventResponse.AddFailedWithException(e, EventErrorCodes.ValidationFailed,
                        ExceptionDispatchInfo.Capture(exception));
                }
            }

            return (bulkEventResponse, validEvents);
        }

        /// <summary>
        /// Fetches one page of a report and advances the caller's context with UpdateWithResponse.
        /// Once the context reports IsComplete, calling again throws, so callers loop until
        /// completion.
        /// </summary>
        public async Task<EventLogReportsSearchResponse> ReportsAsync(ReportsContext reportsContext,
            Func<Task<string>> getAccessTokenFunc, CancellationToken cancellationToken)
        {
            if (reportsContext == null)
            {
                throw new Exception("Invalid reports context. context is null.");
            }

            if (reportsContext.IsComplete)
            {
                throw new Exception("Request is complete.");
            }

            var searchResponse = await this.DoPitRequestImplment(reportsContext, getAccessTokenFunc, cancellationToken);
            reportsContext.UpdateWithResponse(searchResponse);

            TelemetryBuilder
                .Publisher
                .IncrementCounter("event-log-client.event-log-reports-api.count", 1, 1,
                    $"http-status-code:{(int)searchResponse.HttpStatusCode}");

            return searchResponse;
        }

        public async Task<EventLogSearchResponse> ReportsLiteAsync(Guid tenantUuid, string correlationId, EventLogQuery eventFilter, Func<Task<string>> getAccessTokenFunc, CancellationToken cancellationToken)
        {
            // A token failure here throws the wrapped exception before any context is built. The
            // request itself uses the token that DoPitRequestImplment fetches.
            await FetchAccessToken(getAccessTokenFunc);

            // A new context is built for each call and is never updated from the response, so each
            // lite call is a single, independent request.
            var reportsContext = ReportsContext.CreateReportContext().WithQuery(eventFilter)
                .WithTenant(tenantUuid).WithCorrelationId(correlationId);

            var searchResponse = await this.DoPitRequestImplment(reportsContext, getAccessTokenFunc, cancellationToken, true);

            TelemetryBuilder
                .Publisher
                .IncrementCounter("event-log-client.event-log-report-lite-api.count", 1, 1,
                    $"http-status-code:{(int)searchResponse.HttpStatusCode}");

            // Result is always non-null here because every branch of DoPitRequestImplment that
            // returns fills it. The outer status and success flag are copied onto it.
            var eventLogSearchResponse = searchResponse.Result;
            eventLogSearchResponse.HttpStatusCode = searchResponse.HttpStatusCode;
            eventLogSearchResponse.IsSuccessful = searchResponse.IsSuccessful;

            return eventLogSearchResponse;
        }

        /// <summary>
        /// Unlike FetchAccessToken, a token failure here is counted and rethrown unchanged, not
        /// wrapped.
        /// </summary>
        private async Task<EventLogReportsSearchResponse> DoPitRequestImplment(ReportsContext reportsContext,
            Func<Task<string>> getAccessTokenFunc, CancellationToken cancellationToken, bool isLite = false)
        {
            string accessToken;
            try
            {
                accessToken = await getAccessTokenFunc.Invoke();
            }
            catch
            {
                TelemetryBuilder.Publisher.IncrementCounter(
                    "event-log-client.access-token-fetch-failure.count",
                    1, 1, "type:ReportsForEvent");
                throw;
            }

            // This object is returned as is only if the loop never assigns it; each branch below
            // fills or replaces it.
            var searchResponse = new EventLogReportsSearchResponse();

            // [code starts here] to force short retries in case of server busy status code: 429

            int counter = 1;
            // With counter starting at 1 and maxRetryCount at 2, the body runs at most twice. A
            // forced continue raises counter to 2, which allows one more pass; a 429 on that pass
            // is what gets returned.
            while (counter <= maxRetryCount)
            {
                // executing retry policy for server busy status code: 429
                var response = await this.exportRetryPolicy.ExecuteAsync(async () =>
                    await TelemetryBuilder.Publisher.MeasureAsync(async () =>
                            await this.DoRequest(reportsContext.TenantUuid, reportsContext.CorrelationId,
                                    reportsContext.GenerateRequest(), accessToken, isLite ? EventLogReportsLitePath : EventLogReportsPath,
                                    HttpMethod.Post, cancellationToken)
                                .ConfigureAwait(false),
                        "event-log-client.pit-search-documents", 1));

                // GenerateRequest and DoRequest run inside the policy, so each attempt rebuilds
                // the request body from the current context and is timed under the
                // pit-search-documents measurement.
                var responseString = await response.Content.ReadAsStringAsync();

                // if statuscode is in the belong to "Success" group
                if (response.IsSuccessStatusCode)
                {
                    // composing the searchResponse.
                    searchResponse = JsonConvert.DeserializeObject<EventLogReportsSearchResponse>(responseString);
                    // A success replaces the object with the deserialized body, so Retry and Error
                    // set on it by an earlier 429 pass are not carried over.
                    searchResponse.HttpStatusCode = response.StatusCode;

                    if (searchResponse.Result == null)
                    {
                        searchResponse.Result = new EventLogSearchResponse();
                    }

                    searchResponse.Result.IsSuccessful = response.IsSuccessStatusCode;
                    searchResponse.IsSuccessful = response.IsSuccessStatusCode;

                    break;
                }
                else if ((int)response.StatusCode == 429) // forcing retries for error in 429 group
                {
                    // A 429 reaches here only after exportRetryPolicy has used all of its
                    // attempts, so each outer pass can cost up to six requests.
                    searchResponse.HttpStatusCode = response.StatusCode;
                    searchResponse.Error = JsonConvert.DeserializeObject<ErrorResponse>(responseString);

                    if (searchResponse.Result == null)
                    {
                        searchResponse.Result = new EventLogSearchResponse();
                    }

                    searchResponse.Result.IsSuccessful = response.IsSuccessStatusCode;
                    searchResponse.IsSuccessful = response.IsSuccessStatusCode;

                    // Marks the response so the caller knows the server was busy, whether or not
                    // another pass follows.
                    searchResponse.Retry = true;
                    
                    /*
                     * we want to force retry, only if error code falls in set <3001,3002, or 3003>.
                     * for set <3001,3002,3003> this error, we do not want so access pit service.*/
                    var forceRetry = ShortRetryRequestSet.Contains(searchResponse.Error?.ErrorCode ?? 0) && counter < maxRetryCount;
                    // For example, a 429 whose error code is 4000, or whose body has no Error (the
                    // code falls back to 0), gives forceRetry false on the first pass, and the
                    // loop ends with Retry true.
                    counter++;

                    if (forceRetry)
                    {
                        continue;
                    }
                    else
                    {
                        break;
                    }
                }
                else
                {
                    // Other failures keep only the status and flags; the body read above is not
                    // parsed into Error here.
                    searchResponse.HttpStatusCode = response.StatusCode;
                    if (searchResponse.Result == null)
                    {
                        searchResponse.Result = new EventLogSearchResponse();
                    }

                    searchResponse.Result.IsSuccessful = response.IsSuccessStatusCode;
                    searchResponse.IsSuccessful = response.IsSuccessStatusCode;


                    break;
                }
            }
            // [code ends here] to force short retries in case of server busy status code: 429

            return searchResponse; // returning the search response
        }
    }
}
