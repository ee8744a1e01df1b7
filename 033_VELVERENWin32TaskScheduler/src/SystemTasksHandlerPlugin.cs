/*
 * Hooks the IPC message provider into the hub client and, once the base startup completes,
 * subscribes to the hub event named below. When that event arrives, HandleStartDranerioClientAsync
 * runs DRANERIOClient and answers with a Sent status straight away.
 */
using VELVEREN.Win32.TaskScheduler.TasksHandler;
using VELVEREN.Win32.Utilities;
using Microsoft.Extensions.Logging;
using System.Threading.Tasks;
using EvviNo.Hub.Sdk.ClientPlatform.Client;
using EvviNo.Hub.Win32Agent.ClientCommunication.Client;
using EvviNo.WUA.DorriVel.Clients;

namespace VELVEREN.Win32.TaskScheduler
{
    public sealed class SystemTasksHandlerPlugin : TasksHandlerPluginBase<IIpcMessageProvider>, IWin32Agent
    {
        private readonly ILogger logger;

        public SystemTasksHandlerPlugin(IIpcMessageProvider messageProvider, ILogger<SystemTasksHandlerPlugin> logger) : base(false, false, messageProvider, logger)
        {
            this.logger = logger;
        }

        /// <summary>
        /// Awaits the base startup first, then registers this plugin as the owner of the handler
        /// for the hub event.
        /// </summary>
        protected override async System.Threading.Tasks.Task OnStartupDerrivedAsync(EvviNo.Hub.Sdk.ClientPlatform.Client.IClient client)
        {
            await base.OnStartupDerrivedAsync(client).ConfigureAwait(false);
            logger.LogDebug("Registering for {messageName}", "Evteto.Hub.StartAWACMClient");
            await client.RegisterEventHandlerAsync(this
                                                , "Evteto.Hub.StartAWACMClient"
                                                , HandleStartDranerioClientAsync).ConfigureAwait(false);
        }

        public Task<EvviNo.Hub.Sdk.ClientPlatform.Api.HubResponse> HandleStartDranerioClientAsync(EvviNo.Hub.Sdk.ClientPlatform.Api.HubMessage hubMessage)
        {
            logger.LogDebug("{messageName} received. Ensuring DRANERIOClient is running", hubMessage.Name);
            // Run is called on every such message. The response is built synchronously and neither
            // waits on nor reflects the outcome of Run.
            DRANERIOClient.Run();
            return Task.FromResult(new EvviNo.Hub.Sdk.ClientPlatform.Api.HubResponse { Status = EvviNo.Hub.Sdk.ClientPlatform.Api.MessageStatus.Sent });
        }
    }
}
