using System.Threading.Tasks;

namespace EvviNo.Hub.Sdk.ClientPlatform.Client
{
    /// <summary>
    /// Base of plugins that keep the client they were started in.
    /// </summary>
    public abstract class ClientPluginBase
    {
        /// <summary>
        /// The client the plugin was started in; null before it starts.
        /// </summary>
        public IClient Client { get; private set; }

        /// <summary>
        /// Called when the client has connected to the host; overrides call the base first.
        /// </summary>
        /// <param name="client">Messaging client instance</param>
        /// <returns>Awaitable task</returns>
        public virtual Task OnStartup(IClient client)
        {
            Client = client;
            return Task.CompletedTask;
        }
    }
}
