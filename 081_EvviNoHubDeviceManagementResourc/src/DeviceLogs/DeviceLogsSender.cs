/*
 * Serializes a device log sample to UTF-8 JSON and posts it to the devices gateway for this
 * device, retrying transient failures. SendDeviceLogsAsync does the encoding and turns any
 * exception into a logged false result. SendLogSampleAsync builds the URL from the server name and
 * the fetched device UUID, then runs the POST under a retry policy. Only a success status yields
 * true.
 */
namespace EvviNo.Hub.DeviceManagementResources.DeviceLogs;

using VELVEREN.Win32.Agent.Entity.DeviceLogsSample;
using VELVEREN.Win32.Unified.Handlers;
using VELVEREN.Win32.Utilities.GenericHelper;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Polly;
using Polly.Retry;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using EvviNo.Hub.Win32Agent.Common.Rest;
using EvviNo.Hub.Win32Agent.Common.Util;
using VELVEREN.Win32.Unified.Rest;

public class DeviceLogsSender : ISendDeviceLogs
{
    private const int RetryAttempts = 3, RetryTimeSpan = 2;
    private readonly ILogger<DeviceLogsSender> logger;
    private readonly IHelper helper;
    private readonly IUnifiedHandler handler;
    private readonly IUemSecureRestClient restClient;

    public DeviceLogsSender(
        ILogger<DeviceLogsSender> logger,
        IHelper helper,
        IUnifiedHandler handler,
        IUemSecureRestClient restClient)
    {
        Enforce.NotNull(logger, nameof(logger));
        Enforce.NotNull(helper, nameof(helper));
        Enforce.NotNull(handler, nameof(handler));
        Enforce.NotNull(restClient, nameof(restClient));

        this.logger = logger;
        this.helper = helper;
        this.handler = handler;
        this.restClient = restClient;
    }

    public async Task<bool> SendDeviceLogsAsync(DeviceLogsSampleEntity logEntity)
    {
        // Exceptions from serialization, the hostname and UUID lookups or the retry policy's final
        // rethrow are logged and reported as false, so callers do not see them thrown.
        try
        {
            string json = JsonConvert.SerializeObject(logEntity);
            byte[] data = Encoding.UTF8.GetBytes(json);
            return await SendLogSampleAsync(data).ConfigureAwait(false);
        }
        catch (Exception exception)
        {
            // Null-conditional access keeps this log call from throwing when the entity or its log
            // list is null or empty; the source UUID then logs as null.
            logger.LogError(
                exception,
                "Error while sending device logs sample for source {SourceUuid}.",
                logEntity?.Logs?.FirstOrDefault()?.SourceUuid);
            return false;
        }
    }

    private async Task<bool> SendLogSampleAsync(byte[] logBytes)
    {
        var hostname = helper.GetServerName();
        Enforce.NotNullOrWhitespace(hostname, nameof(hostname));
        var deviceUuid = await handler.FetchDeviceUuidAsync().ConfigureAwait(false);
        Enforce.NotNullOrWhitespace(deviceUuid, nameof(deviceUuid));
        string sampleUrl = string.Format($"https://{hostname}/devicesgateway/device-log/devices/{{0}}", deviceUuid);

        AsyncRetryPolicy<HttpResponseMessage> policy =
            Policy
            .HandleResult<HttpResponseMessage>(
                message => message.StatusCode == HttpStatusCode.InternalServerError
                || message.StatusCode == HttpStatusCode.GatewayTimeout
                || message.StatusCode == HttpStatusCode.ServiceUnavailable)
            .OrInner<TaskCanceledException>(
                exception => !exception.CancellationToken.IsCancellationRequested)
            .WaitAndRetryAsync(
                retryCount: RetryAttempts,
                sleepDurationProvider: retryAttempt => TimeSpan.FromSeconds(Math.Pow(RetryTimeSpan, retryAttempt)),
                onRetry: (result, timespan, retryAttempt, context) =>
                {
                    // An exception-triggered retry has no response, so the status code logs as
                    // null.
                    logger.LogWarning(
                        "Sending log sample failed with '{StatusCode}'. " +
                        "Delaying for {TotalMilliseconds}ms, then making retry {RetryAttempt}.",
                        result.Result?.StatusCode,
                        timespan.TotalMilliseconds,
                        retryAttempt);
                });

        Dictionary<string, string> headers = new Dictionary<string, string>();
        // When retries run out on a status code, the policy returns the last response, which then
        // takes the failure branch below.
        var response = await policy.ExecuteAsync(() =>
                restClient.PostAsByteArrayAsync(
                    sampleUrl,
                    logBytes,
                    null,
                    headers,
                    EvviNo.Hub.Win32Agent.Common.Rest.AuthenticationLevel.ModerateSsl))
                    .ConfigureAwait(false);

        if (response.IsSuccessStatusCode)
        {
            logger.LogDebug("Device logs sent.");
            return true;
        }

        logger.LogError("Device logs failed with status {StatusCode}", response.StatusCode);
        return false;
    }
}
