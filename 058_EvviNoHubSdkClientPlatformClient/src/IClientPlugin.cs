using System.Threading.Tasks;

namespace EvviNo.Hub.Sdk.ClientPlatform.Client
{
    /// <summary>
    /// A plugin of a hub client: the client starts it once it has connected to the host, and the plugin
    /// registers its message handlers with the client there.
    /// </summary>
    public interface IClientPlugin
    {
        /// <summary>
        /// Name of the plugin.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Called when the client has connected to the host.
        /// </summary>
        /// <param name="client">The client the plugin runs in.</param>
        /// <returns>Awaitable task</returns>
        Task OnStartup(IClient client);
    }
}
