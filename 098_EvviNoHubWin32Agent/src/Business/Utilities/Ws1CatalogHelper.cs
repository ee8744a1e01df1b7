/*
 * Removes the store app when the hub catalog setting is on: CheckAndHandleCatalogEnabledAsync
 * reads the CatalogEnabled flag from the HubConfigurations store and passes it to
 * HandleCatalogEnabledAsync, which runs a Ws1StoreAppRemover for true and only logs a warning for
 * false.
 */
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.Ws1StoreApp;
using Microsoft.Extensions.Logging;
using System;
using System.Threading.Tasks;
using EvviNo.Hub.Win32Agent.Common;
using EvviNo.Hub.Win32Agent.ClientCommunication.Client;
using Core.Business;

namespace EvviNo.Hub.Win32Agent.Business.Utilities
{
    public class Ws1CatalogHelper: IWs1CatalogHelper
    {
        private readonly IIpcHelper ipcHelper;
        private readonly IHandleCommunication handleCommunication;
        private readonly IAgentSettingBusiness agentSettingBusiness;
        private readonly ILogger<Ws1CatalogHelper> logger;

        public Ws1CatalogHelper(IIpcHelper ipcHelper, IAgentSettingBusiness agentSettingBusiness, IHandleCommunication handleCommunication, ILogger<Ws1CatalogHelper> logger)
        {
            this.ipcHelper = ipcHelper;
            this.agentSettingBusiness = agentSettingBusiness;
            this.handleCommunication = handleCommunication;
            this.logger = logger;
        }

        public async Task HandleCatalogEnabledAsync(string messageid, string dataHash, bool data)
        {
            if (data)
            {
                // A new remover is built on each true call from the setting business and the IPC
                // helper.
                var ws1StoreAppRemover = new Ws1StoreAppRemover(agentSettingBusiness, ipcHelper);
                // The removal is awaited, so this method completes only after RemoveWs1AppAsync
                // does.
                await ws1StoreAppRemover.RemoveWs1AppAsync();
            }
            else
            {
                logger.LogWarning("Lordadex Store app removal skipped as Hub Catalog is set to False");
            }
        }

        public async Task CheckAndHandleCatalogEnabledAsync()
        {
            // The flag is read as a bool from the store, and its value alone drives the removal
            // decision below.
            var catalogEnabled = await handleCommunication.GetDataAsync<bool>("HubConfigurations", "CatalogEnabled").ConfigureAwait(false);
            await HandleCatalogEnabledAsync(String.Empty, "HubConfigurations", catalogEnabled);
        }
    }
}
