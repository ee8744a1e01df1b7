/*
 * Handles a Hub UI message that requests a sync by reading a resource type name from the message
 * content and choosing which sync to run. When the DSM feature flag is on and the type is
 * supported both by DSM and by the server, it starts an entitlement sync tagged as coming from
 * UEM. Otherwise, an MDM type falls back to a forced OMA-DM check-in, and any other type does
 * nothing. All work runs inside a correlation-ID log scope, and exceptions are logged rather than
 * passed to the caller.
 */
using LanvaRen.UEM.DesiredStateManagement.Entity;
using VELVEREN.Win32.Agent.Entity.Ipc;
using VELVEREN.Win32.Unified.Handlers;
using VELVEREN.Win32.Utilities.FeatureHelper;
using Microsoft.Extensions.Logging;
using System;
using System.Threading.Tasks;
using EvviNo.Hub.Logging;
using EvviNo.Hub.Sdk.ClientPlatform.Api;
using EvviNo.Hub.Win32Agent.Business.HubHandlers;
using EvviNo.Hub.Win32Agent.DSM.Entities;

namespace EvviNo.Hub.Win32Agent.DSM.Handlers;

public class DsmSyncMessageHandler : IHubMessageHandler
{
    private readonly IFeatureHelper featureHelper;
    private readonly IEntitlementSynchronizer entitlementSynchronizer;
    private readonly IUnifiedHandler unifiedHandler;
    
    private readonly ILogger<DsmSyncMessageHandler> logger;

    public DsmSyncMessageHandler(IFeatureHelper featureHelper,
        IEntitlementSynchronizer entitlementSynchronizer,
        IUnifiedHandler unifiedHandler,
        ILogger<DsmSyncMessageHandler> logger)
    {
        this.featureHelper = featureHelper;
        this.entitlementSynchronizer = entitlementSynchronizer;
        this.unifiedHandler = unifiedHandler;
        this.logger = logger;
    }

    public async Task HandleMessageAsync(HubMessage hubMessage)
    {
        using IDisposable logScope = Log.BeginCorrelationIdScope(this.logger, null);
        this.logger.LogDebug("DSM Sync initiated by Hub Ui.");

        try
        {
            // A null message or null content gives a null value, which the next check treats as a
            // failed extraction.
            var value = hubMessage?.Content?.ExtractValue<string>(null);
            this.logger.LogDebug("ResourceType: {resource}", value);

            // Parsing ignores case, so "mdm" and "Mdm" both map to ResourceType.Mdm; a missing or
            // unrecognised name ends the method with no sync and only a debug log.
            if (value is null || !Enum.TryParse(value, true, out ResourceType resourceType))
            {
                this.logger.LogDebug("Unable to extract DSM Resource type");
                return;
            }

            // False is passed as the default for the "DSM" key; when the flag or either support
            // check is false, only an MDM type triggers anything.
            var isDsmFeatureEnabled = this.featureHelper.GetFeatureKeyValue("DSM", false);
            if (isDsmFeatureEnabled
                && this.featureHelper.IsSupportedTypeOnDsm(resourceType)
                && this.featureHelper.IsResourceTypeSupportedOnServer(resourceType))
            {
                // Trigger Entitlement Sync
                await this.entitlementSynchronizer
                .SyncEntitlementAsync(new SyncOptions
                {
                    SyncSource = SyncSource.uem
                })
                .ConfigureAwait(false);
            }
            else if (resourceType == ResourceType.Mdm)
            {
                //Trigger Mdm Sync if DSM is disabled and resource type is MDM
                this.logger.LogInformation("Triggering OMADM Sync.");
                await this.unifiedHandler.ForceDmCheckInAsync().ConfigureAwait(false);
            }
        }
        catch (Exception ex)
        {
            // Both sync paths end up here on failure, so an error from the check-in is also logged
            // under this entitlement message.
            this.logger.LogError(ex, "Failed to Sync Entitlements");
        }
    }
}
