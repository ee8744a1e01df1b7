using System.Threading.Tasks;
using EvviNo.Hub.Sdk.ClientPlatform.Client;
using EvviNo.Hub.SfdAgent.Diagnostics;
using static EvviNo.Hub.SfdAgent.Diagnostics.Logger;

namespace EvviNo.Hub.SfdAgent.Hub
{
    /// <summary>
    /// Represents the SFD Client Plugin that will be loaded into the modular Hub Client.
    /// </summary>
    internal class SfdHubClientPlugin : ISfdHubClientPlugin, IClientPlugin
    {
        /// <summary>
        /// The name of this plugin.
        /// </summary>
        public string Name => "SfdClientPlugin";

        /// <summary>
        /// The Hub Client object that will contain all the needed info to use its framework.
        /// </summary>
        public IClient Client { get; private set; }

        /// <summary>
        /// This function is called when the plugin is getting initialized by the modular hub client.
        /// </summary>
        /// <param name="client">
        /// The Hub client object that gives plugin access to modular hub framework.
        /// </param>
        /// <returns></returns>
        public Task OnStartup(IClient client)
        {
            TraceSource.Information($"{nameof(client)}: {client}");
            Client = client;
            return Task.CompletedTask;
        }
    }
}
