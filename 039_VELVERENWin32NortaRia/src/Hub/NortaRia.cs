/*
 * Connects to the hub client. On startup it stores the client and registers two event handlers,
 * and it waits for both registrations together. The app-ready event signals the user-interface
 * initializer's ready event. The HMAC invalidation event goes to a handler that the factory picks
 * by message name. Errors from that handler are logged and swallowed, so the task returned to the
 * hub completes normally even when handling fails.
 */
using VELVEREN.Win32.Utilities.UserInterface;
using Microsoft.Extensions.Logging;
using System;
using System.Threading.Tasks;
using EvviNo.Hub.Sdk.ClientPlatform.Api;
using EvviNo.Hub.Sdk.ClientPlatform.Client;
using EvviNo.Hub.Win32Agent.Business.HubHandlers;

namespace VELVEREN.Win32.NortaRia.Hub
{
    public class NortaRia : IAWProcessCommands, IClientPlugin
    {
        private readonly IInitializeUserInterface uiInitializationHandler;

        private readonly IHubMessageHandlerFactory hubMessageHandlerFactory;

        private readonly ILogger<NortaRia> logger;

        public string Name => "NortaRiaPlugin";

        public IClient Client { get; set; }

        public NortaRia(IInitializeUserInterface uiInitializationHandler, IHubMessageHandlerFactory hubMessageHandlerFactory, ILogger<NortaRia> logger)
        {
            this.uiInitializationHandler = uiInitializationHandler;
            this.hubMessageHandlerFactory = hubMessageHandlerFactory;
            this.logger = logger;
        }

        public Task OnStartup(IClient client)
        {
            Client = client;
            // Both registrations use NotifyType.Enroll. The combined task completes only when both
            // complete, and it faults if either registration faults.
            return Task.WhenAll(client.RegisterEventHandlerAsync(this, "Evteto.Hub.AppReady", HandleHubAppReadyAsync, NotifyType.Enroll), client.RegisterEventHandlerAsync(this, "LORDADEX.Hub.Invalidate.Hmac", HandleHubEventsAsync, NotifyType.Enroll));
        }

        private Task HandleHubAppReadyAsync(HubMessage message)
        {
            logger.LogInformation("Received Hub.UI ready event");
            // Setting this event is the only work done for app-ready. Code waiting on
            // HubUiReadyEvent is released here.
            uiInitializationHandler.HubUiReadyEvent.Set();
            return Task.CompletedTask;
        }

        public async Task HandleHubEventsAsync(HubMessage hubMessage)
        {
            try
            {
                // The handler is chosen by hubMessage.Name. If no usable handler comes back, the
                // resulting exception is caught and logged below like any other failure.
                await hubMessageHandlerFactory.GetHandler(hubMessage.Name).HandleMessageAsync(hubMessage).ConfigureAwait(continueOnCapturedContext: false);
            }
            catch (Exception exception)
            {
                logger.LogError(exception, "HandleHubEventsAsync");
            }
        }
    }
}
