using System.Threading.Tasks;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Services
{
    /// <summary>
    /// This interface is for preparing the request and calling appropriate api for fetching configurations.
    /// This service reads the cachename from the appsettings and calls HubClientPlatformCommunication Service
    /// which internally calls HubServices to fetch the desired data.
    /// </summary>
    public interface IHubConfigurationsService
    {
        /// <summary>
        /// This method calls hub services to fetch the cached configuration data.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="configurationName"></param>
        /// <returns></returns>
        Task<T> GetConfigurationData<T>(string configurationName);

        /// <summary>
        /// This method calls hub services to set the configuration cache data
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="configurationName"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        Task<bool> SetConfigurationData<T>(string configurationName, T data);
    }
}
