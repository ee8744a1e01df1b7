namespace EvviNo.Hub.Sdk.ClientPlatform.Client
{
    /// <summary>
    /// A plugin a client has loaded, and whether its startup has completed.
    /// </summary>
    public class PluginRecord
    {
        public PluginRecord(IClientPlugin plugin)
        {
            Plugin = plugin;
        }

        /// <summary>
        /// The plugin.
        /// </summary>
        public IClientPlugin Plugin { get; }

        /// <summary>
        /// Name of the plugin.
        /// </summary>
        public string Name => Plugin.Name;

        /// <summary>
        /// True once the plugin's <see cref="IClientPlugin.OnStartup"/> has completed.
        /// </summary>
        public bool Started { get; set; }
    }
}
