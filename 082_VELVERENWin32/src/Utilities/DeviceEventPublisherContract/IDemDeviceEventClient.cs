namespace VELVEREN.Win32.Utilities.DeviceEventPublisherContract
{
    using VELVEREN.Win32.Agent.Entity.Dem;
    using System.Threading.Tasks;

    public interface IDemDeviceEventClient
    {
        /// <summary>
        /// Publishes DEM Install events to the CPP console
        /// </summary>
        /// <param name="result">The overall status of the installation</param>
        /// <returns>awaitable task</returns>
        Task PublishDemInstallAsync(DemOperationResult<DemInstallStatus> result);

        /// <summary>
        /// Saves a single <see cref="DemEvent"/> to the DEM event table within the local LiteDB
        /// </summary>
        /// <param name="evt">the event</param>
        Task PublishDemEventAsync(DemEvent evt);
    }
}
