using System;

namespace EvviNo.Hub.Sdk.ClientPlatform.CommonUtilities
{
    /// <summary>
    /// Keeps the service collections and service providers of the client plugins, by plugin name, so the
    /// client platform can create the plugins' handlers from them.
    /// </summary>
    public interface IPluginResolver
    {
        /// <summary>
        /// Keep the service collection of the named plugin.
        /// </summary>
        void AddServiceCollection(string name, object serviceCollection);

        /// <summary>
        /// Keep the service provider built for the named plugin.
        /// </summary>
        void AddServiceProvider(string name, IServiceProvider serviceProvider);

        /// <summary>
        /// Add the services of plugin type T to the collection of the named plugin.
        /// </summary>
        void AddServicesToCollection<T>(string name, bool replace);

        /// <summary>
        /// The service collection of the named plugin, a new one when it has none yet.
        /// </summary>
        object GetOrAddServiceCollection(string name);

        /// <summary>
        /// The service provider of the named plugin: the one kept for it, else one built from its service
        /// collection; null when it has neither.
        /// </summary>
        IServiceProvider GetServiceProvider(string name);
    }
}
