/*
 * Builds the tray context menu for the user-side agent and routes each menu click to background
 * work. PopulateContextMenu first caches the agent status from the troubleshoot service, then adds
 * either a sync item (agent initialized) or an enroll item (not initialized, not image mode, and
 * no hub UI process running), followed by a troubleshoot submenu. Click handlers either send an
 * IPC request to the system process or run their work through Task.Run, discarding the task with
 * Forget so the UI thread returns at once. AgentStatus is the only mutable state, and it is
 * re-read only until the agent reports initialized.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using VELVEREN.Win32.Agent.Entity.Diagnostic.Response;
using VELVEREN.Win32.Agent.Entity.Ipc;
using VELVEREN.Win32.ProjectResources;
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.GenericHelper;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using EvviNo.Hub.Sdk.ClientPlatform.Api;
using EvviNo.Hub.Win32Agent.ClientCommunication.Client;
using EvviNo.Hub.Win32Agent.Common;
using EvviNo.Hub.Win32Agent.UserProcess.Business.Handlers;
using EvviNo.Hub.Win32Agent.UserProcess.Business.Handlers.Hub;
using EvviNo.Hub.Win32Agent.UserProcess.Business.Utilities;
using System.Threading.Tasks;

namespace EvviNo.Hub.Win32Agent.UserProcess.Business
{
    [ExcludeFromCodeCoverage]
    public class NotifyEventManager : INotifyEventManager
    {
        #region Fields
        private readonly IIpcHelper ipcHelper;
        private readonly ITroubleshoot troubleshoot;
        private readonly LogCollectionHandler logCollectionHandler;
        private readonly IHubUiInstallHandler hubUiInstallHandler;
        private readonly IHelper helper;
        private readonly IProcessHelper processHelper;
        private readonly ILogger<NotifyEventManager> logger;
        private readonly IHandleCommunication handleCommunication;
        /// <summary>
        /// Cached across menu builds. Once it reports AgentInitialized, it is never queried again
        /// for this instance.
        /// </summary>
        private AgentStatus AgentStatus { get; set; }
        #endregion

        #region Constructor
        public NotifyEventManager(
            IIpcHelper ipcHelper,
            ITroubleshoot troubleshoot,
            LogCollectionHandler logCollectionHandler,
            IHubUiInstallHandler hubUiInstallHandler,
            IProcessHelper processHelper,
            IHelper helper,
            ILogger<NotifyEventManager> logger,
            IHandleCommunication handleCommunication)
        {
            this.ipcHelper = ipcHelper;
            this.troubleshoot = troubleshoot;
            this.logCollectionHandler = logCollectionHandler;
            this.hubUiInstallHandler = hubUiInstallHandler;
            this.processHelper = processHelper;
            this.helper = helper;
            this.logger = logger;
            this.handleCommunication = handleCommunication;
        }
        #endregion

        #region Public methods
        public void PopulateContextMenu(ContextMenuStrip contextMenuStrip)
        {
            var globalizationResource = new GlobalizationResource();
            // Re-query while the status is missing or not yet initialized, so a menu opened after
            // enrollment finishes shows the sync layout. After that, every later menu reuses the
            // cached value.
            if (AgentStatus is null || !AgentStatus.AgentInitialized)
            {
                AgentStatus = troubleshoot.GetAgentStatus();
            }

            // Adding sync now option to the menu.
            if (AgentStatus.AgentInitialized)
            {
                var syncNowMenuItem = new ToolStripMenuItem
                {
                    Text = globalizationResource.GetString("SyncNow"),
                };
                syncNowMenuItem.Click += SyncNow_Click;
                contextMenuStrip.Items.Add(syncNowMenuItem);

                contextMenuStrip.Items.Add(new ToolStripSeparator());
            }
            // Adding enroll option to the menu if device is not enrolled.
            else if (!AgentStatus.IsImageMode && !CheckForHubUiProcess())
            {
                var enrollMenuItem = new ToolStripMenuItem
                {
                    Text = globalizationResource.GetString("Enroll")
                };
                enrollMenuItem.Click += Enroll_Click;
                contextMenuStrip.Items.Add(enrollMenuItem);
                contextMenuStrip.Items.Add(new ToolStripSeparator());
            }

            // Adding troubleshooting menu to the menu.
            var troubleshootMenu = new ToolStripMenuItem();
            troubleshootMenu.Text = globalizationResource.GetString("Troubleshoot");

            var statusReportMenuItem = new ToolStripMenuItem { Text = globalizationResource.GetString("HubStatus"), };
            var extractLogsMenuItem = new ToolStripMenuItem { Text = globalizationResource.GetString("ExtractHubLogs"), };
            // The send-logs submenu is added before extract-logs and status-report, so it appears
            // first in the troubleshoot dropdown. It is offered only for an initialized agent.
            if (AgentStatus.AgentInitialized)
            {
                PopulateSendLogsMenuItems(globalizationResource, troubleshootMenu);
            }

            extractLogsMenuItem.Click += ExtractHubLogs_Click;
            statusReportMenuItem.Click += HubStatusReport_Click;
            troubleshootMenu.DropDownItems.Add(extractLogsMenuItem);
            troubleshootMenu.DropDownItems.Add(statusReportMenuItem);
            contextMenuStrip.Items.Add(troubleshootMenu);
        }
        /// <summary>
        /// Handled inside this process by hubUiInstallHandler rather than over IPC. The launch
        /// request travels as a JSON-serialized object in RequestObject.
        /// </summary>
        public Task ShowHubUiAsync()
        {
            return hubUiInstallHandler.ProcessRequestAsync(
                new IpcEntity()
                {
                    IpcTypes = IpcTypes.IpcTypesRequestResponse | IpcTypes.IpcTypesSystem,
                    RequestObject = JsonConvert.SerializeObject(new IpcLaunchProcessAndMonitorOutputObject()
                    {
                        OperationType = OperationType.LaunchEvtetoIntelligentHub
                    })
                });
        }

        public Task PerformHubSyncAsync()
        {
            // Sends the plain command string "SyncNow" to the system process. The returned task
            // completes when the delegation call completes.
            return ipcHelper.DelegateToSystemProcessIpcAsync(new IpcEntity
            {
                IpcTypes = IpcTypes.IpcTypesRequestResponse | IpcTypes.IpcTypesExecuteCommand,
                RequestObject = "SyncNow",
            });
        }
        public void Enroll_Click(Object sender, EventArgs e)
        {
            // Fire-and-forget. The click handler does not wait for the system process to launch
            // the hub UI.
            ipcHelper.DelegateToSystemProcessIpcAsync(
                new IpcEntity()
                {
                    IpcTypes = IpcTypes.IpcTypesRequestResponse | IpcTypes.IpcTypesLaunchIntelligentHubUi,
                }).Forget();
        }
        public void SyncNow_Click(Object sender, EventArgs e)
        {
            // Task.Run moves the IPC call off the UI thread, and Forget discards the task, so the
            // handler returns immediately.
            Task.Run(() => PerformHubSyncAsync()).Forget();
        }

        public void ExtractHubLogs_Click(Object sender, EventArgs e)
        {
            // CollectLogsAsync is called with a null argument and runs on the thread pool.
            Task.Run(() => logCollectionHandler.CollectLogsAsync(null)).Forget();
        }

        public void HubStatusReport_Click(Object sender, EventArgs e)
        {
            Task.Run(() =>
            {
                var reportPath = troubleshoot.GenerateHubStatusReport();
                // A null or empty path means no report was produced. In that case nothing is
                // started and only a debug line is logged.
                if (string.IsNullOrEmpty(reportPath))
                {
                    logger.LogDebug("Hub StatusReport not available.");
                    return;
                }
                logger.LogInformation("Starting process: {commandLine}", reportPath);
                // The report path itself is passed to Start, so it opens with whatever the process
                // helper does for that file.
                processHelper.Start(reportPath);
            }).Forget();
        }
        /// <summary>
        /// Detects a running hub UI by process name. When the WinUI app is available, two names are
        /// tried in order and the second is checked only if the first finds nothing; otherwise a
        /// single classic UI name is checked.
        /// </summary>
        private bool CheckForHubUiProcess()
        {
            if (helper.HubWinUiAvailable)
            {
                var hubProcess = processHelper.GetProcessesByName("EvviNo.IntelligentHub.App.WinUI", true);
                if (hubProcess.Length == 0)
                {
                    hubProcess = processHelper.GetProcessesByName("EvteTo.IntelligentHub.App.WinUI", true);
                }

                return hubProcess.Length > 0;
            }
            else
            {
                var hubProcess = processHelper.GetProcessesByName("EvteTo.IntelligentHub.UI", true);
                return hubProcess.Length > 0;
            }
        }
        #endregion

        #region Private methods
        // This method sends the hub logs to the r-collector.
        private void SendHubLogs_Click(Object sender, EventArgs e)
        {
            try
            {
                // The catch below covers only synchronous failures from scheduling the task.
                // Errors raised inside PublishEventAsync stay in the discarded task and do not
                // reach this handler.
                Task.Run(() => this.handleCommunication.
                        PublishEventAsync("LORDADEX.Hub.SendHubLogs")).Forget();
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error while sending the hub logs to the UEM console.");
            }
        }

        // This method sends the additional logs to the r-collector.
        private void SendAdditionalLogs_Click(Object sender, EventArgs e)
        {
            try
            {
                // Same pattern as the hub-logs handler, except for the event name published to
                // handleCommunication.
                Task.Run(() => this.handleCommunication.
                        PublishEventAsync("LORDADEX.Hub.SendAdditionalLogs")).Forget();
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error while sending the additional logs to the UEM console.");
            }
        }

        /// <summary>
        /// The troubleshoot parameter shadows the field of the same name and refers to the menu
        /// item passed in. This method adds a "send logs" item with two child items, each wired to
        /// its own publish handler.
        /// </summary>
        private void PopulateSendLogsMenuItems(GlobalizationResource globalizationResource, ToolStripMenuItem troubleshoot)
        {
            var sendLogsToUEMMenuItem = new ToolStripMenuItem
            {
                Text = globalizationResource.GetString("SendLogsToUEM")
            };
            troubleshoot.DropDownItems.Add(sendLogsToUEMMenuItem);

            var hubLogsMenuItem = new ToolStripMenuItem
            {
                Text = globalizationResource.GetString("Hub"),
                ToolTipText = globalizationResource.GetString("HubTooltip"),
            };
            var additionalLogsMenuItem = new ToolStripMenuItem
            {
                Text = globalizationResource.GetString("Additional"),
                ToolTipText = globalizationResource.GetString("AdditionalTooltip"),
            };

            sendLogsToUEMMenuItem.DropDownItems.Add(hubLogsMenuItem);
            sendLogsToUEMMenuItem.DropDownItems.Add(additionalLogsMenuItem);

            hubLogsMenuItem.Click += SendHubLogs_Click;
            additionalLogsMenuItem.Click += SendAdditionalLogs_Click;
        }
        #endregion
    }
}
