/*
 * Posts one device event (a failed install, removal or tracking stop) to the server.
 */
using System.Threading.Tasks;
using EvviNo.Hub.DeviceManagementResources.Events.Entities;

namespace EvviNo.Hub.DeviceManagementResources.Events
{
    public interface IEventsHandler
    {
        Task HandleAsync(Event @event);
    }
}
