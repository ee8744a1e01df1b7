/*
 * Contract for tracking application schedules in a two-level string map, keyed by product code and
 * then by schedule key. It adds a schedule and checks for entries at either level.
 */
using EvviNo.Hub.Win32Agent.Workflow.ApplicationProvider;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace EvviNo.Hub.Win32Agent.Workflow.EventHandlers.Application
{

    public interface IApplicationTrackingManager
    {
        bool AddForTracking(BaseApplicationSchedule schedule);

        Task<IReadOnlyDictionary<string, IReadOnlyDictionary<string, BaseApplicationSchedule>>> GetTrackingDetailsAsync();

        bool CheckProductCodeExists(string productCode);

        bool CheckIfAppScheduleExists(string productCode, string appScheduleKey);
    }
}
