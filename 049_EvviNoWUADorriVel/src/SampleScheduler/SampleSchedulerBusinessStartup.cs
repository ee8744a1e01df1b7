/*
 * Hooks sample scheduling into agent lifecycle events. Enrollment completion schedules every
 * sample, passing the context's Reassignment flag as processNow, and a business-thread reset
 * cancels all scheduled samples.
 */
using Microsoft.Extensions.Logging;
using System.Threading.Tasks;
using EvviNo.WUA.DorriVel.PostDeviceReassignment;
using EvviNo.WUA.DorriVel.SampleScheduler.Interfaces;
using VELVEREN.Win32.Agent.Entity.Ipc;
using VELVEREN.Win32.Utilities;

namespace EvviNo.WUA.DorriVel.SampleScheduler
{
    public class SampleSchedulerBusinessStartup : Win32AgentEventSubscriberBase
    {
        private readonly ISampleSchedulerBusiness sampleSchedulerBusiness;
        public SampleSchedulerBusinessStartup(ISampleSchedulerBusiness sampleSchedulerBusiness,
            IWin32TaskScheduler taskScheduler) : base(taskScheduler)
        {
            this.sampleSchedulerBusiness = sampleSchedulerBusiness;
        }

        protected override async Task OnWin32AgentEventAsync(Win32AgentContext agentContext)
        {
            // Every event other than enrollment completion is ignored.
            if (agentContext.Event != Win32AgentEvent.EnrollmentStateComplete)
            {
                return;
            }
            
            // On a reassignment every sample type takes the immediate-subscription path,
            // regardless of its stored send time.
            await sampleSchedulerBusiness.ScheduleAllSamplesAsync(agentContext.Reassignment).ConfigureAwait(false);
        }

        protected override Task OnResetBusinessThreadsAsync()
        {
            // Unscheduling runs synchronously, so the completed task is returned right away.
            sampleSchedulerBusiness.UnscheduleAllSamples();
            return Task.CompletedTask;
        }
    }
}
