/*
 * Contract for handling an in-progress application event, given an ExReasonCode and the
 * application schedules it affects.
 */
using EvviNo.Hub.HubApi.Apps;
using EvviNo.Hub.Win32Agent.Workflow.ApplicationProvider;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace EvviNo.Hub.Win32Agent.Workflow.EventHandlers.Application
{
    public interface IApplicationInProgressEventHandler
    {
        Task HandleAsync(ExReasonCode exReasonCode, IEnumerable<BaseApplicationSchedule> baseApplicationSchedules);
    }
}
