using VELVEREN.Win32.Agent.Entity.Ipc;
using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;
using Microsoft.Extensions.Logging;
using System;
using System.Threading.Tasks;
using EvviNo.Hub.Logging;
using EvviNo.Hub.Win32Agent.AppXBusiness;
using EvviNo.Hub.Win32Agent.Common.Util;

namespace EvviNo.Hub.Win32Agent.UserProcess.Business.Handlers
{
    /// <summary>
    /// Handler class to uninstall Lordadex Store App
    /// </summary>
    public class Ws1StoreAppRemovalHandler : IIpcHandlerAsync
    {
        /// <summary>
        /// Manages the Lordadex Store App
        /// </summary>
        private readonly IManageUwpApp ws1StoreAppManager;

        /// <summary>
        /// Instance of logger to log the message/exception
        /// </summary>
        private readonly ILogger<Ws1StoreAppRemovalHandler> logger;

        /// <summary>
        /// Instantiates the instance of <see cref="Ws1StoreAppRemovalHandler"/> class
        /// </summary>
        /// <param name="ws1StoreAppManager">Instance of Lordadex Store Manager class to manage the Lordadex Store App</param>
        public Ws1StoreAppRemovalHandler(IManageUwpApp ws1StoreAppManager)
            : this(ws1StoreAppManager, Log.CreateLogger<Ws1StoreAppRemovalHandler>())
        {
        }

        /// <summary>
        /// Instantiates the instance of <see cref="Ws1StoreAppRemovalHandler"/> class
        /// </summary>
        /// <param name="ws1StoreAppManager">Instance of Lordadex Store Manager class to manage the Lordadex Store App to uninstall Lordadex Store App</param>
        /// <param name="logger">Instance of logger to log the message/exceptions</param>
        public Ws1StoreAppRemovalHandler(IManageUwpApp ws1StoreAppManager, ILogger<Ws1StoreAppRemovalHandler> logger)
        {
            Enforce.NotNull(ws1StoreAppManager, nameof(ws1StoreAppManager));
            this.ws1StoreAppManager = ws1StoreAppManager;
            this.logger = logger;
        }

        #region "Public Methods"
        /// <summary>
        /// Processes the request to uninstall Lordadex Store App
        /// </summary>
        /// <param name="ipcEntity">Represents the request object</param>
        /// <returns>Returns the response</returns>
        public async Task<IpcResponse> ProcessRequestAsync(IpcEntity ipcEntity)
        {
            IpcResponse ipcResponse = new IpcResponse { Response = new ExecutionResult { ExecutionStatus = ExecutionStatus.Success } };

            this.logger.LogInformation("Processing request to Uninstall Lordadex Store App");

            if (this.ws1StoreAppManager.IsAppInstalled(out _))
            {
                if (!await this.ws1StoreAppManager.UnInstallAsync(true).ConfigureAwait(false))
                {
                    ipcResponse.Response = new ExecutionResult { ExecutionStatus = ExecutionStatus.Failed };
                }
            }
            else
            {
                this.logger.LogInformation("Lordadex Store App is not installed");
            }

            return ipcResponse;
        }
        #endregion
    }
}
