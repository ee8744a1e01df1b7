/*
 * Answers a client's application catalog request by reading the managed app list from the unified
 * helper and copying each entry into an Applications reply. HandlerAsync keeps no state of its own
 * between calls. It returns Success whenever the catalog read returns, and it does not catch
 * exceptions, so a failing read propagates to the caller.
 */
using VELVEREN.Win32.Unified.Helper;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using EvviNo.Hub.HubApi.AppCatalog;
using EvviNo.Hub.Sdk.ClientPlatform.Api;
using EvviNo.Hub.Sdk.ClientPlatform.Client;
using EvviNo.Hub.Win32Agent.ClientCommunication.Client;

namespace EvviNo.Hub.Win32Agent.ClientApi.Handlers.Application
{
    public class ApplicationCatalogHandler : RequestHandler<Applications>, IWin32Agent
    {
        private readonly IUnifiedHelper unifiedHelper;
        private readonly ILogger<ApplicationCatalogHandler> logger;

        public ApplicationCatalogHandler(
            IUnifiedHelper unifiedHelper,
            ILogger<ApplicationCatalogHandler> logger)
        {
            this.unifiedHelper = unifiedHelper;
            this.logger = logger;
        }

        public override async Task<(MessageStatus, Applications)> HandlerAsync(string messageId)
        {
            logger.LogInformation("Received Application Catalog Request, Id: {messageId}", messageId);
            var managedApps = await unifiedHelper.GetManagedAppCatalogAsync().ConfigureAwait(false);
            var response = new Applications();
            // Each managed app becomes one Application, in the same order. ProductCode is filled
            // from BuildPackageVersion. An empty catalog yields an empty list, and a null catalog
            // makes Select throw ArgumentNullException.
            response.Applications_.AddRange(managedApps.Select(a => new HubApi.AppCatalog.Application
            {
                ProductCode = a.BuildPackageVersion,
                Name = a.Name,
                PushMode = a.PushMode
            }));
            logger.LogInformation("Populated Application Catalog Response, Id: {messageId}", messageId);
            return (MessageStatus.Success, response);
        }
    }
}
