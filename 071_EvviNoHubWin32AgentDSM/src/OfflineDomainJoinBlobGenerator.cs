/*
 * Decides whether the device needs an offline domain join blob and, if it does, asks the devices
 * gateway to generate one. GenerateOfflineDomainJoinBlobAsync stops when the device is already
 * joined to on-prem AD or Azure AD. It also stops when a "Locked" registry status is stored for an
 * identical config. Otherwise PostOfflineDomainJoinBlobGenerationRequestAsync builds the request
 * from the desired resource's properties, posts it under a retry policy and records the response
 * status in the registry. On 202 Accepted it also stores the config and starts
 * UpdateDomainJoinStatusAsync, which publishes Started and then the final join status to the
 * HubConfigurations cache. Exceptions are logged, not rethrown.
 */
namespace EvviNo.Hub.Win32Agent.DSM;

using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using LanvaRen.UEM.DesiredStateManagement.Entity;
using VELVEREN.Win32.Unified.Rest;
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.DeviceSettingsProvider;
using VELVEREN.Win32.Utilities.OfflineDomainJoin;
using Core.Provider;
using Microsoft.Extensions.Logging;
using Polly;
using EvviNo.Hub.Device.Management.Models;
using EvviNo.Hub.DeviceManagementResources.OfflineDomainJoin;
using EvviNo.Hub.Win32Agent.ClientCommunication.Client;
using EvviNo.Hub.Win32Agent.Common;
using EvviNo.Hub.Win32Agent.Common.Polly;
using EvviNo.Hub.Win32Agent.Common.Rest;

public class OfflineDomainJoinBlobGenerator : IOfflineDomainJoinBlobGenerator
{
    /// <summary>
    /// Written to the registry on an HTTP 423 response and compared case-insensitively later to
    /// decide whether to skip posting again.
    /// </summary>
    private const string BlobRequestLockedStatus = "Locked";
    /// <summary>
    /// When entitlement_status holds this value, the request is sent with an empty organization
    /// unit.
    /// </summary>
    private const string EntitlementConflictStatus = "ASSIGNED_WITH_CONFLICT";
    /// <summary>
    /// The gateway answers 423 when the maximum retry count for the request is exhausted, as the
    /// log below states.
    /// </summary>
    private const HttpStatusCode LockedStatusCode = (HttpStatusCode)423;
    private readonly IUemSecureRestClient restClient;
    private readonly IDeviceSettingsProvider deviceSettingsProvider;
    private readonly ILogger<OfflineDomainJoinBlobGenerator> logger;
    private readonly IAccessTokenProvider accessTokenProvider;
    private readonly IOfflineDomainJoinHelper offlineDomainJoinHelper;
    private readonly IDomainAccountHelper domainAccountHelper;
    private readonly IHandleCommunication communicationHandler;

    public OfflineDomainJoinBlobGenerator(
        IUemSecureRestClient restClient,
        IDeviceSettingsProvider deviceSettingsProvider,
        ILogger<OfflineDomainJoinBlobGenerator> logger,
        IAccessTokenProvider accessTokenProvider,
        IOfflineDomainJoinHelper offlineDomainJoinHelper,
        IDomainAccountHelper domainAccountHelper,
        IHandleCommunication communicationHandler)
    {
        this.restClient = restClient;
        this.deviceSettingsProvider = deviceSettingsProvider;
        this.logger = logger;
        this.accessTokenProvider = accessTokenProvider;
        this.offlineDomainJoinHelper = offlineDomainJoinHelper;
        this.domainAccountHelper = domainAccountHelper;
        this.communicationHandler = communicationHandler;
    }

    public async Task GenerateOfflineDomainJoinBlobAsync(DesiredResource domainJoinDesiredResource)
    {
        try
        {
            // Azure AD status is read first because it is also the fallback when the on-prem
            // status cannot be read.
            var isDeviceAADJoined = this.IsDeviceAADJoined();
            if (!this.domainAccountHelper.TryGetOnPremAdJoinedStatus(out var isOnPremADJoined))
            {
                this.logger.LogError("Unable to fetch On-prem AD domain join status information for given device. Checking Azure AD join status.");
                // An unreadable on-prem status ends the method only for an Azure AD joined device;
                // otherwise execution reaches the combined check below.
                if (isDeviceAADJoined)
                {
                    return;
                }
            }

            if (isOnPremADJoined || isDeviceAADJoined)
            {
                this.logger.LogDebug("Device is already joined to On-prem AD or Azure AD, hence skipping domain join blob generation request.");
                return;
            }

            this.logger.LogDebug("Proceeding with offline domain join request for this device.");

            // If Domain Join Generation Blob request is already Exhausted with the same config.
            var data = this.offlineDomainJoinHelper.FetchRegistryKey("DomainJoinBlobGenerationRequestStatus");
            // Both conditions must hold to skip. A changed config posts again even when the status
            // is Locked, and an identical config posts again when the stored status is anything
            // other than Locked.
            if (this.offlineDomainJoinHelper.IsDomainJoinConfigIdentical(domainJoinDesiredResource) && string.Equals(data, BlobRequestLockedStatus, StringComparison.InvariantCultureIgnoreCase))
            {
                this.logger.LogDebug("Domain join blob generation maximum retry is exhausted for same config.");
            }
            else
            {
                this.logger.LogDebug("Domain join blob generation maximum retry is not exhausted Or config has been updated , hence triggering offline domain join blob generation again.");
                await this.PostOfflineDomainJoinBlobGenerationRequestAsync(domainJoinDesiredResource).ConfigureAwait(false);
            }
        }
        catch (Exception ex)
        {
            this.logger.LogError(ex, "Exception occurred while triggering offline domain join blob for resource: {@DomainJoinDesiredResource}.", domainJoinDesiredResource);
        }
    }

    private async Task PostOfflineDomainJoinBlobGenerationRequestAsync(
        DesiredResource domainJoinDesiredResource)
    {
        DeviceSettings deviceSettings = await this.deviceSettingsProvider.ProvideDeviceSettingsWithOnlyDeviceDetailsAsync().ConfigureAwait(false);
        // The endpoint is formed from the host name and device id in device settings, always over
        // https.
        var url = "https://" + deviceSettings.HostName + $"/devicesgateway/devices/{deviceSettings.DeviceId}/offlinedomainjoin/generateblob";

        var accessToken = await this.accessTokenProvider.GetTokenAsync();

        try
        {
            // A missing property becomes string.Empty. A missing or unparsable
            // organization_group_uuid becomes Guid.Empty. AccessToken is null when the provider
            // returns no token.
            var request = new OfflineDomainJoinBlobRequest
            {
                DomainJoinConfigName = domainJoinDesiredResource.Properties.TryGetValue("domain_join_config_name", out var domainJoinConfigName) ? domainJoinConfigName : string.Empty,
                DomainName = domainJoinDesiredResource.Properties.TryGetValue("domain_name", out var domainName) ? domainName : string.Empty,
                MachineNameFormat = domainJoinDesiredResource.Properties.TryGetValue("machine_name_format", out var machineNameFormat) ? machineNameFormat : string.Empty,
                OrganizationUnit = domainJoinDesiredResource.Properties.TryGetValue("organization_unit", out var organizationUnit) ? organizationUnit : string.Empty,
                DomainJoinConfigUuid = domainJoinDesiredResource.Uuid,
                OrganizationGroupUuid = domainJoinDesiredResource.Properties.TryGetValue("organization_group_uuid", out var organizationGroupUuidString) && Guid.TryParse(organizationGroupUuidString, out var organizationGroupUuid) ? organizationGroupUuid : Guid.Empty,
                AccessToken = accessToken?.Token,
            };
            domainJoinDesiredResource.Properties.TryGetValue("entitlement_status", out var entitlementStatus);
            // A conflicting entitlement still posts the request, but with the organization unit
            // cleared.
            if (!string.IsNullOrWhiteSpace(entitlementStatus) && entitlementStatus.Equals(EntitlementConflictStatus, StringComparison.InvariantCultureIgnoreCase))
            {
                this.logger.LogDebug($"Device is entitled with multiple domain join config which are conflicting, hence updating OrganizationUnit as Empty and continue to trigger ODJ blob generation.");
                request.OrganizationUnit = string.Empty;
            }

            // The logged projection leaves out AccessToken, so the token does not reach the log.
            this.logger.LogDebug(
                "Offline domain join blob request is: {@Request}.",
                new
                {
                    request.DomainJoinConfigName,
                    request.DomainName,
                    request.MachineNameFormat,
                    request.OrganizationUnit,
                    request.DomainJoinConfigUuid,
                    request.OrganizationGroupUuid,
                });

            // The callback only logs each retry's status code, delay and attempt number; the
            // policy decides which responses are retried and how long to wait.
            var response = await HubRetryPolicy.GetTransientAndTooManyRequestsRetryPolicyWrap((result, timespan, retryAttempt, context) =>
            {
                this.logger.LogWarning("Trigger offline domain join blob generation call failed with '{StatusCode}' for url '{url}'.Delaying for {TotalSeconds}s, then making retry {retryAttempt}.", result?.Result?.StatusCode, url, timespan.TotalSeconds, retryAttempt);
                return Task.CompletedTask;
            }).ExecuteAsync(() => this.restClient.PostAsJsonAsync(url, request)).ConfigureAwait(false);

            this.logger.LogDebug("Response from offline domain join generate blob API is {response.StatusCode}", response.StatusCode);

            // Returning early skips the general status write below, so Locked stays the stored
            // value.
            if (response.StatusCode == LockedStatusCode)
            {
                this.logger.LogDebug("Maximum retry is exhausted to trigger offline domain join.");

                // Records the blob generation request as locked in the registry.
                this.offlineDomainJoinHelper.UpdateODJBlobGenerationRequestStatusRegistryKey(
                    BlobRequestLockedStatus);
                return;
            }

            // Accepted means the gateway took the request; the config is stored in the registry
            // and status tracking starts.
            if (response.StatusCode == HttpStatusCode.Accepted)
            {
                this.logger.LogDebug("Successfully triggered offline domain join blob generation.");
                this.offlineDomainJoinHelper.CreateRegistryKeyForDomainJoinConfig(domainJoinDesiredResource);

                this.UpdateDomainJoinStatusAsync();
            }

            // Stores the status name, such as Accepted or BadRequest. Since only Locked blocks
            // later requests, any of these lets the next call post again.
            this.offlineDomainJoinHelper.UpdateODJBlobGenerationRequestStatusRegistryKey(
                response.StatusCode.ToString());
        }
        catch (Exception ex)
        {
            this.logger.LogError(ex, "Exception occurred while triggering offline domain join blob generation.");
        }
    }

    /// <summary>
    /// Publishes Started before waiting so readers of HubConfigurations see progress. It then polls
    /// every 5 seconds for up to 10 minutes, about 120 checks, and publishes the final status.
    /// </summary>
    private async Task UpdateDomainJoinStatusAsync(CancellationToken cancellationToken = default)
    {
        try
        {
            this.logger.LogInformation("Updating Domain Join status to HubConfigurations Cache.");

            // Update the DomainJoinStatus to InProgress before it starts waiting.
            await this.communicationHandler.SetDataAsync("HubConfigurations", "DomainJoined", DomainJoinStatus.Started).ConfigureAwait(false);

            var domainJoinStatus = await this.offlineDomainJoinHelper.WaitForDeviceDomainJoinAsync(
                TimeSpan.FromMinutes(10), TimeSpan.FromSeconds(5), cancellationToken).ConfigureAwait(false);
            this.logger.LogInformation("Final DomainJoinStatus is {domainJoinStatus}", domainJoinStatus);

            // Update the final Domain Join Status. (Completed or Failure)
            await this.communicationHandler.SetDataAsync("HubConfigurations", "DomainJoined", domainJoinStatus).ConfigureAwait(false);
        }
        catch (Exception ex)
        {
            this.logger.LogError(ex, "Failed to update Domain Join Status.");
        }
    }

    /// <summary>
    /// True only when the status could be read and is true; an unreadable status counts as not
    /// joined.
    /// </summary>
    private bool IsDeviceAADJoined()
    {
        // Check AAD join config.
        if (this.domainAccountHelper.TryGetAADJoinedStatus(out var isAzureADJoined) && isAzureADJoined)
        {
            this.logger.LogDebug("Device is Azure AD joined, hence skipping domain join blob generation request.");
            return true;
        }

        return false;
    }
}
