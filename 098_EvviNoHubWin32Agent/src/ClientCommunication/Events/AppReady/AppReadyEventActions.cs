/*
 * Reacts to the Hub UI ready message. It first signals the UI-ready event, then checks whether the
 * agent is initialized. If it is, it asks the system process over IPC to run CallDcf and, after
 * that call returns, shows any pending GDPR pages. If not, it only sends a RetryEnrollment IPC
 * request, and no GDPR pages are shown.
 */
using VELVEREN.Win32.Agent.Entity.Ipc;
using Core.Provider;
using EvviNo.Hub.Win32Agent.ClientCommunication.Events.GDPR;
using EvviNo.Hub.Win32Agent.Business.HubHandlers;
using Core.Model;
using VELVEREN.Win32.Utilities.RegistrationStatus;
using EvviNo.Hub.Sdk.ClientPlatform.Api;
using System;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.UserInterface;

namespace EvviNo.Hub.Win32Agent.ClientCommunication.Events.AppReady
{
    /// <summary>
    /// New class for handling the appReady
    /// </summary>
    public class AppReadyEventActions : IHubMessageHandler
    {
        private readonly IHandleRegistrationStatus registrationStatusHandler;
        private readonly IGDPRDataHandler gdprDataHandler;
        private readonly IIpcHelper ipcHelper;
        private readonly IInitializeUserInterface uiInitializationHandler;
        private readonly ILogger<AppReadyEventActions> logger;

        /// <summary>
        /// Constructor for AppReadyEventActions
        /// </summary>
        /// <param name="agentSettingsProvider">Agent settings provider</param>
        /// <param name="handlePostEnrollment">Provides EnrollmentResultResponse interface for posting New user provisioning</param>
        public AppReadyEventActions(
            IAgentSettingsProvider agentSettingsProvider,
            IHandlePostEnrollmentUi handlePostEnrollment,
            IHandleRegistrationStatus registrationStatusHandler,
            IIpcHelper ipcHelper,
            IGDPRDataHandler gdprDataHandler,
            IInitializeUserInterface uiInitializationHandler,
            ILogger<AppReadyEventActions> logger)
        {
            this.registrationStatusHandler = registrationStatusHandler;
            this.gdprDataHandler = gdprDataHandler;
            this.ipcHelper = ipcHelper;
            this.uiInitializationHandler = uiInitializationHandler;
            this.logger = logger;
        }

        /// <summary>
        ///  Handle the Hub UI ready message
        /// </summary>
        /// <param name="hubMessage">Hub Message </param>
        public async Task HandleMessageAsync(HubMessage hubMessage)
        {
            this.logger.LogInformation("Received Hub.UI ready event");
            // The event is set before any awaited call, so it is signalled even if the
            // registration check or an IPC call later throws.
            this.uiInitializationHandler.HubUiReadyEvent.Set();
            // This check decides the branch: checkout and GDPR when the agent is initialized, an
            // enrollment retry when it is not.
            if (await this.registrationStatusHandler.IsAgentInitializedAsync().ConfigureAwait(false))
            {
                this.logger.LogInformation("Hub UI launched. Triggering the user checkout.");
                var ipcEntity = new IpcEntity { IpcTypes = VELVEREN.Win32.Agent.Entity.Ipc.IpcTypes.CallDcf };
                // Awaited before the GDPR step, so the GDPR pages come only after the system
                // process call has returned.
                await this.ipcHelper.DelegateToSystemProcessIpcAsync(ipcEntity).ConfigureAwait(false);
                this.logger.LogInformation("Agent enrolled/registered. Showing Gdpr.");
                await this.gdprDataHandler.ShowGDPRPageAndUpdateinDBAsync().ConfigureAwait(false);
            }
            else
            {
                this.logger.LogInformation("Agent not enrolled/registered. Retrying enrollment.");
                // Only the retry request is sent on this path.
                await this.ipcHelper.DelegateToSystemProcessIpcAsync(new IpcEntity { IpcTypes = VELVEREN.Win32.Agent.Entity.Ipc.IpcTypes.RetryEnrollment }).ConfigureAwait(false);
            }
        }
    }
}
