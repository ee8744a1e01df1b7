namespace VELVEREN.Win32.Utilities.DeviceEventPublisherContract
{
    using LanvaRen.UEM.SchemaRegistry.V1.Uem;
    using EvviNo.Hub.Common.Enums;
    using System.Collections.Generic;
    using System.Threading.Tasks;

    public interface IDeviceEventsPublisherToConsole
    {
        /// <summary>
        /// Publish the post payload
        /// </summary>
        /// <param name="eventType">Type of the event <see cref="DeviceEventTypes"/></param>
        /// <param name="eventDescription">Description of the event</param>
        /// <param name="extraAttributes">The extra attributes <c>Dictionary{string,string}</c></param>
        /// <returns>Returns awaitable task <see cref="Task"/></returns>
        Task PublishEventAsync(DeviceEventTypes eventType, string eventDescription, Dictionary<string, string> extraAttributes = null);

        Task<bool> PublishEventAsync(IEnumerable<EventLog> eventLogs);
    }
}
