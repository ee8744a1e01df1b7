namespace VELVEREN.Win32.NativeEnrollment.Helper
{
    using System.Threading.Tasks;
    using Microsoft.Extensions.DependencyInjection;
    using EvviNo.Hub.Sdk.ClientPlatform.Client;
    using EvviNo.Hub.Sdk.ClientPlatform.CommonUtilities;

    /// <summary>
    /// Native enrollment plugin main class. Handles plugin startup.
    /// </summary>
    public class NativeEnrollment : INativeEnrollment, IClientPlugin
    {
        /// <summary>
        /// Gets the nativeenrollment name.
        /// </summary>
        public string Name => "NativeEnrollment";

        /// <summary>
        /// Gets the enrollment client.
        /// </summary>
        public IClient? Client { get; private set; }

        /// <summary>
        /// Implements the native enrollment plugin on startup handler.
        /// </summary>
        public Task OnStartup(IClient client)
        {
            // The client is stored on startup, so Client stays null until the host calls
            // OnStartup.
            this.Client = client;
            // No asynchronous work is done, so a completed task is returned.
            return Task.CompletedTask;
        }
    }
}
