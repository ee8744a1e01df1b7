/*
 * On startup, stores the given client and fills a fresh topic-keyed dictionary on the shared
 * HubAppPluginDelegate singleton with registration tasks. Broadcast events are routed to
 * HandleHubEvents, requests to HandleHubMessages or HandlePing, and cache changes to
 * HandleHubDataChange. Whether the AppOperations data handler is added depends on the configured
 * version. The registrations are started together rather than one after another. The returned task
 * joins them with a persistent-cache settings call, so callers must await it to learn whether
 * everything succeeded.
 */
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Threading.Tasks;
using EvviNo.Hub.HubApi.Apps;
using EvviNo.Hub.Sdk.ClientPlatform.Api;
using EvviNo.Hub.Sdk.ClientPlatform.Client;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Extensions;
using EvviNo.IntelligentHub.Modules.Infra.Contract.HubClientPlatformCommunication.Constants;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Settings;

namespace EvviNo.IntelligentHub.Modules.HubClientCommunicationPlatform.Logic.HubClientPlatformCommunication
{
    public class HubWinUi : IHubWinUi
    {
        public string Name => "HubWinUi";
        /// <summary>
        /// Null until OnStartup assigns it; every registration below goes through this client.
        /// </summary>
        public IClient Client { get; set; }
        private IAppSettings appSettings { get; }
        private ILogger<HubWinUi> logger { get; }
        public HubWinUi(IAppSettings appSettings, ILogger<HubWinUi> logger)
        {
            this.appSettings = appSettings;
            this.logger = logger;
        }

        public Task OnStartup(IClient client)
        {
            logger.LogInformation("Client Registrations start");
            Client = client;
            //Populate with Subscription references for later removal
            HubAppPluginDelegate.Instance.HcfSubscriptions = new Dictionary<string, Task<string>>();
            // The registration task is stored without awaiting, so this and the following
            // registrations run concurrently.
            HubAppPluginDelegate.Instance.HcfSubscriptions.Add(
                "Evteto.Hub.ValidationSuccess",
                 Client.RegisterEventHandlerAsync(
                  this,
                  "Evteto.Hub.ValidationSuccess",
                  HubAppPluginDelegate.Instance.HandleHubEvents,
                  NotifyType.Broadcast));

            HubAppPluginDelegate.Instance.HcfSubscriptions.Add(
                "Evteto.Hub.Sync",
                 Client.RegisterEventHandlerAsync(
                  this,
                  "Evteto.Hub.Sync",
                  HubAppPluginDelegate.Instance.HandleHubEvents,
                  NotifyType.Broadcast));

            HubAppPluginDelegate.Instance.HcfSubscriptions.Add(
                "Evteto.Hub.CloseApp",
                 Client.RegisterEventHandlerAsync(
                  this,
                  "Evteto.Hub.CloseApp",
                  HubAppPluginDelegate.Instance.HandleHubEvents,
                  NotifyType.Broadcast));

            HubAppPluginDelegate.Instance.HcfSubscriptions.Add(
                CommunicationConstants.DownloadProgress,
                 Client.RegisterEventHandlerAsync(
                  this,
                  CommunicationConstants.DownloadProgress,
                  HubAppPluginDelegate.Instance.HandleHubEvents,
                  NotifyType.Broadcast));

            // Data Changed Subscriptions
            HubAppPluginDelegate.Instance.HcfSubscriptions.Add(
                "AppsV2",
                Client.RegisterDataChangedHandlerAsync<ApplicationData>(
                    this,
                    HubAppPluginDelegate.Instance.HandleHubDataChange<ApplicationData>,
                    "AppsV2",
                    "*")
                );

            // Request topics go to HandleHubMessages instead of the event handler.
            HubAppPluginDelegate.Instance.HcfSubscriptions.Add(
                            "Evteto.Hub.Bitlocker",
                            Client.RegisterRequestHandlerAsync(
                            this,
                            "Evteto.Hub.Bitlocker",
                            HubAppPluginDelegate.Instance.HandleHubMessages,
                            NotifyType.Broadcast));


            HubAppPluginDelegate.Instance.HcfSubscriptions.Add(
                "Evteto.Hub.Enrollment",
                 Client.RegisterRequestHandlerAsync(
                  this,
                  "Evteto.Hub.Enrollment",
                  HubAppPluginDelegate.Instance.HandleHubMessages,
                  NotifyType.Broadcast));

            // Alive requests are answered by HandlePing rather than the general message handler.
            HubAppPluginDelegate.Instance.HcfSubscriptions.Add(
               "Evteto.Hub.AppAlive",
                Client.RegisterRequestHandlerAsync(
                 this,
                 "Evteto.Hub.AppAlive",
                HubAppPluginDelegate.Instance.HandlePing,
                 NotifyType.Broadcast));
            HubAppPluginDelegate.Instance.HcfSubscriptions.Add(
                "Evteto.Hub.CheckoutComplete",
                 Client.RegisterEventHandlerAsync(
                  this,
                  "Evteto.Hub.CheckoutComplete",
                  HubAppPluginDelegate.Instance.HandleHubEvents,
                  NotifyType.Broadcast));

            HubAppPluginDelegate.Instance.HcfSubscriptions.Add(
                "LORDADEX.Hub.Audit",
                 Client.RegisterEventHandlerAsync(
                  this,
                  "LORDADEX.Hub.Audit",
                  HubAppPluginDelegate.Instance.HandleHubEvents,
                  NotifyType.Broadcast));
            // Apps Operations is replaced by AppsV2 operations in real time,
            // will need to continue to subscribe to this topic until SFD version 2506.2
            if (appSettings.SfdVersion.TryParseVersion(out System.Version sfdVersion) &&
                sfdVersion >= CommunicationConstants.SFDVersion_2506_2)
            {
                // A parsed version equal to or above the threshold leaves AppOperations
                // unsubscribed, so the dictionary then holds one entry fewer.
                logger.LogInformation("Skipped adding data change handler for AppOperations.");
            }
            else
            {
                // Also reached when SfdVersion fails to parse, so a missing or unreadable setting
                // keeps the older subscription, just as a version below the threshold does.
                logger.LogInformation("Adding data change handler for AppOperations.");
                HubAppPluginDelegate.Instance.HcfSubscriptions.Add(
                  "AppOperations",
                  Client.RegisterDataChangedHandlerAsync<DeploymentOperation>(
                      this,
                      HubAppPluginDelegate.Instance.HandleHubDataChange<DeploymentOperation>,
                      "AppOperations",
                      "*"));
            }

            // Task.WhenAll reads the dictionary values at this point; the combined task faults if
            // any registration or the cache call faults.
            Task output = Task.WhenAll(
                  Task.WhenAll(HubAppPluginDelegate.Instance.HcfSubscriptions.Values),
                  Client.SetDataCacheSettingsAsync(
                       "HubConfigurations",
                       new CacheSettings()
                       {
                           Persistent = true
                       })
                   );

            // Written once the calls have started; their completion is known only through the
            // returned task.
            logger.LogInformation("Client Registrations complete");
            return output;
        }
    }
}
