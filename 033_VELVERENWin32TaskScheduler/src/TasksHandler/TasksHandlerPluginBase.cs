/*
 * Base for plugins that route a message provider's IPC requests through a client: OnStartup
 * registers the provider's request handler under its pipe name with the admin flags given at
 * construction, then calls the OnStartupDerrivedAsync hook for derived classes.
 */
namespace VELVEREN.Win32.TaskScheduler.TasksHandler
{
    using System.Threading.Tasks;
    using VELVEREN.Win32.Agent.Entity.Ipc;
    using VELVEREN.Win32.Utilities;
    using Microsoft.Extensions.Logging;
    using EvviNo.Hub.Sdk.ClientPlatform.Client;

    public abstract class TasksHandlerPluginBase<TMessageProvider>
        where TMessageProvider : IMessageProvider<IpcEntity, VELVEREN.Win32.Agent.Entity.Ipc.IpcResponse>
    {
        private readonly TMessageProvider messageProvider;
        private readonly ILogger<TasksHandlerPluginBase<TMessageProvider>> logger;
        private readonly bool adminHandler;
        private readonly bool adminPublisher;
        /// <summary>
        /// nameof gives the constant text TasksHandlerPluginBase for every derived class, unlike
        /// the startup log, which uses the runtime type name.
        /// </summary>
        public string Name => nameof(TasksHandlerPluginBase<TMessageProvider>);

        public IClient Client { get; private set; }

        public TasksHandlerPluginBase(bool adminHandler, bool adminPublisher, TMessageProvider messageProvider, ILogger<TasksHandlerPluginBase<TMessageProvider>> logger)
        {
            this.adminHandler = adminHandler;
            this.adminPublisher = adminPublisher;
            this.messageProvider = messageProvider;
            this.logger = logger;
        }

        /// <summary>
        /// Called once the client has connected: keeps the client, takes the provider's requests that come over the Hub
        /// under its pipe's name and lets the derived plugin register its handlers.
        /// </summary>
        public async Task OnStartup(IClient client)
        {
            Client = client;
            logger.LogInformation("{name} started.", GetType().Name);
            // The cast requires the derived class to implement IClientPlugin, since this base does
            // not; otherwise it throws InvalidCastException.
            await client.RegisterHandlerAsync(new MessageRegistration<HubRequestHandler>((IClientPlugin)this, messageProvider.PipeName,
                messageProvider.HandleHubIpcRequestAsync, adminHandler: adminHandler, adminPublisher: adminPublisher)).ConfigureAwait(false);
            await OnStartupDerrivedAsync(client).ConfigureAwait(false);
        }

        /// <summary>
        /// Runs only after the handler registration has completed; the default does nothing.
        /// </summary>
        protected virtual Task OnStartupDerrivedAsync(IClient client)
        {
            return Task.CompletedTask;
        }
    }
}
