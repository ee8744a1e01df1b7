/*
 * Reports selective application list samples to the device gateway over HTTPS. The install and
 * uninstall methods each build one request with one list filled and the other empty. Both send it
 * through SendSampleAsync, which resolves the device UUID and server name, builds the URL and
 * sends a PUT wrapped in retry policies. Failures at every stage are logged and swallowed rather
 * than thrown.
 */
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using VELVEREN.Win32.Unified.Rest;
using VELVEREN.Win32.Utilities.GenericHelper;
using Polly;
using EvviNo.Hub.HubApi.Apps;
using EvviNo.Hub.Win32Agent.Business.Events.AppDeploymentOperations.Entity;
using EvviNo.Hub.Win32Agent.Business.Events.AppDeploymentOperations.AppListSample;
using EvviNo.Hub.Win32Agent.Common.Polly;
using VELVEREN.Win32.Unified.Handlers;
using EvviNo.Hub.Common;

namespace EvviNo.Hub.Win32Agent.Business.Events.AppDeploymentOperations;

public class SelectiveApplicationListSampleReporter : ISelectiveApplicationListSampleReporter
{
    /// <summary>
    /// Path template in which {0} is replaced with the device UUID in SendSampleAsync.
    /// </summary>
    private const string SALURL = "/devicesgateway/devices/{0}/apps/status";
    private readonly IUemSecureRestClient restClient;
    private readonly IHelper helper;
    private readonly IUnifiedHandler unifiedHandler;
    private readonly ILogger<SelectiveApplicationListSampleReporter> logger;
    private readonly IAppListSampleMapper appListSampleMapper;

    public SelectiveApplicationListSampleReporter(IUemSecureRestClient restClient,
        IHelper helper,
        IUnifiedHandler unifiedHandler,
        IAppListSampleMapper appListSampleMapper,
        ILogger<SelectiveApplicationListSampleReporter> logger)
    {
        this.restClient = restClient;
        this.helper = helper;
        this.unifiedHandler = unifiedHandler;
        this.appListSampleMapper = appListSampleMapper;
        this.logger = logger;
    }

    public async Task SendInstallSampleAsync(IEnumerable<ApplicationData> applicationData)
    {
        try
        {
            // An empty sequence sends nothing and only logs a warning.
            if (!applicationData.Any())
            {
                this.logger.LogWarning("No Application data received to report SAL sample.");
                return;
            }

            // The mapper turns the application data into installed-application entries, and the
            // request carries no uninstalled ids alongside them.
            var installedApplications = await this.appListSampleMapper.GetInstalledApplicationListAsync(applicationData).ConfigureAwait(false);
            var sampleRequest = new SelectiveApplicationListSampleRequest
                { InstalledApplications = installedApplications, UnInstalledAppIds = [] };
            await this.SendSampleAsync(sampleRequest).ConfigureAwait(false);
        }
        catch (Exception ex)
        {
            this.logger.LogError(ex, "Reporting Selective application list install sample failed. Applications : {apps}",
                JsonConvert.SerializeObject(applicationData));
        }
    }

    public async Task SendUnInstallSampleAsync(IEnumerable<ApplicationData> applicationData)
    {
        try
        {
            if (!applicationData.Any())
            {
                this.logger.LogWarning("No Application data received to report uninstall SAL sample.");
                return;
            }

            // Uninstalled apps are identified to the server only by their UpgradeCode, placed in
            // ApplicationId.
            var unInstalledApplications = applicationData.Select(x => new SelectiveApplicationListSampleModel { ApplicationId = x.UpgradeCode }).ToList();
            var sampleRequest = new SelectiveApplicationListSampleRequest
                { UnInstalledAppIds = unInstalledApplications, InstalledApplications = [] };
            await this.SendSampleAsync(sampleRequest);
        }
        catch (Exception ex)
        {
            this.logger.LogError(ex, "Reporting Selective application list uninstall sample failed. Applications : {apps}",
                JsonConvert.SerializeObject(applicationData));
        }
    }

    public async Task SendSampleAsync(SelectiveApplicationListSampleRequest sampleRequest)
    {
        try
        {
            var deviceUuId = await this.unifiedHandler.FetchDeviceUuidAsync().ConfigureAwait(false);
            // A UUID equal to the empty-GUID constant means there is no device identity, so no
            // request is sent.
            if (string.Equals(deviceUuId, Constants.EmptyGuidString, StringComparison.OrdinalIgnoreCase))
            {
                this.logger.LogError("DeviceUUID is empty, skipping SAL sample.");
                return;
            }
            // The URL is https plus the server name plus the path with the UUID inserted. The
            // retry policy is built per call around this URL so that its retry log lines name it.
            var url  = "https://" + this.helper.GetServerName() + string.Format(SALURL, deviceUuId);
            this.logger.LogDebug("Selective application sample request paylaod : {sample}",  JsonConvert.SerializeObject(sampleRequest));
            // The lambda calls PutAsJsonAsync again on every attempt, so each retry sends a fresh
            // PUT with the same request object.
            var response = await CreateRestRetryPolicy(url)
                .ExecuteAsync(() => this.restClient.PutAsJsonAsync(url, sampleRequest)).ConfigureAwait(false);
            // Only 200 counts as success. Any other final status, including other 2xx codes, is
            // logged together with the request and the response body.
            if (response.StatusCode == HttpStatusCode.OK)
            {
                return;
            }
            this.logger.LogError(
                "Reporting Selective application list sample failed with status '{status}' for apps -  '{appSample}. URL - {url}, body - {request}. Response - {response}",
                response.StatusCode, JsonConvert.SerializeObject(sampleRequest), url, sampleRequest, await response.Content.ReadAsStringAsync().ConfigureAwait(false));
        }
        catch (Exception ex)
        {
            this.logger.LogError(ex, "Reporting Selective application list sample failed");
        }
    }

    /// <summary>
    /// Wraps the transient retry policy around the too-many-requests policy. The transient policy
    /// is the outer one, so each of its attempts runs the inner throttling retries around the PUT.
    /// Both retry callbacks only log the status, the delay in milliseconds and the attempt number,
    /// then return a completed task.
    /// </summary>
    private Polly.Wrap.AsyncPolicyWrap<HttpResponseMessage> CreateRestRetryPolicy(string url)
    {
        return HubRetryPolicy.GetTransientRetryPolicy(
                (result, timespan, retryAttempt, context) =>
                {
                    this.logger.LogWarning(
                        "Sending SAL sample failed with '{status}' for url '{url}'. Delaying for {time} ms, then making retry {attempt}.",
                        result?.Result?.StatusCode,
                        url,
                        timespan.TotalMilliseconds,
                        retryAttempt);
                    return Task.CompletedTask;
                }, 15000)
            .WrapAsync(HubRetryPolicy.GetTooManyRequestsRetryPolicy(
                (result, timespan, retryAttempt, context) =>
                {
                    this.logger.LogWarning(
                        "Sending SAL sample failed with '{status}' for url '{url}'. Delaying for {time} ms, then making retry {attempt}.",
                        result?.Result?.StatusCode,
                        url,
                        timespan.TotalMilliseconds,
                        retryAttempt);
                    return Task.CompletedTask;
                }));
    }
}
