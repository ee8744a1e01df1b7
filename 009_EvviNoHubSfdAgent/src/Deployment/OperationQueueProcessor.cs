/*
 * Runs one pass of the deployment queue. It starts the deployment manager on a pool thread, then
 * waits until that run finishes, the event sink reports a stop, or the caller cancels. After that
 * it stops the manager and, if the sink asks for a delay, reschedules the queue's Task Scheduler
 * entry. The sink is advised before the run starts, and its WaitTime is read only after the stop,
 * so the value it holds at that point decides the reschedule.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using EvviNo.Hub.SfdAgent.Common;
using EvviNo.Hub.SfdAgent.Configuration;
using EvviNo.Hub.SfdAgent.Deployment;
using EvviNo.Hub.SfdAgent.Diagnostics;
using EvviNo.Hub.SfdAgent.Tasks;
using Task = Microsoft.Win32.TaskScheduler.Task;

namespace EvviNo.Hub.SfdAgent.Deployment
{
    public class OperationQueueProcessor
    {
        private readonly IDeploymentManager deployMgr;
        private readonly TaskSchedulerService taskSchedulerService;
        private readonly ISfdFlags sfdFlags;

        public OperationQueueProcessor(IDeploymentManager deployMgr, 
            TaskSchedulerService taskSchedulerService,
            ISfdFlags sfdFlags)
        {
            this.deployMgr = deployMgr;
            this.taskSchedulerService = taskSchedulerService;
            this.sfdFlags = sfdFlags;
        }

        /// <summary>
        /// Returns false only when rescheduling throws; the deployment manager's own bool result is
        /// not part of it, and a failed StopAsync is only logged. Task&lt;bool&gt; still resolves
        /// to System.Threading.Tasks because the alias covers only the non-generic name, which is
        /// also why Task.Run is fully qualified.
        /// </summary>
        public async Task<bool> RunAsync(DeploymentEventSink deployEventSink, 
            CancellationToken cancellationToken,
            bool ignoreDisableFlag = false)
        {
            Logger.TraceSource.Information("Entry");

            this.deployMgr.Advise(deployEventSink);

            var completedEvent = new AutoResetEvent(false);
            var cancelEvent = new AutoResetEvent(false);

            //Using Register API with the cancellationToken registering a callback to get the notification upon cancel event.
            var cancelRegistration = cancellationToken.Register(() =>
            {
                try
                {
                    cancelEvent.Set();
                }
                catch (Exception ex)
                {
                    //If the thread which was waiting for AutoResetEvent is already disposed, then signalling the AutoResetEvent
                    //will throw exception. Catching it here so that the cancellation callback does not fail.
                    Logger.TraceSource.Warning($"Exception due to task disposal: {ex}");
                }
            });

            //The task is required so that our call to _deployMgr-Run method is not on the UI thread. This is require for handling cancellation from the UI.
            var runTask = System.Threading.Tasks.Task.Run(async () =>
            {
                try
                {
                    var retVal = await this.deployMgr.RunAsync(cancellationToken).ConfigureAwait(false);
                    // Completion is signalled on both paths, so index 2 of the wait also fires
                    // when the run throws and the wait cannot hang on a failed run.
                    completedEvent.Set();
                    return retVal;
                }
                catch (Exception ex)
                {
                    Logger.TraceSource.Error($"Exception. {ex}");
                    completedEvent.Set();
                    return false;
                }
            });

            // Index 0 is cancellation, 1 is the sink reporting a stop and 2 is the run finishing;
            // the returned index is tested against 0 further down.
            var waitHandleArray = new WaitHandle[3];
            waitHandleArray[0] = cancelEvent;
            waitHandleArray[1] = deployEventSink.GetStoppedWaitHandle();
            waitHandleArray[2] = completedEvent;

            Logger.TraceSource.Information("Wait for event...");
            int setEventIndex = await waitHandleArray.WaitAnyAsync().ConfigureAwait(false);

            Logger.TraceSource.Information($"Wait satisfied by: {setEventIndex}");

            cancelRegistration.Dispose();
            cancelEvent.Dispose();
            // completedEvent is disposed only after runTask ends, because when cancellation or a
            // stop wins the wait the run is still going and will call Set on it later.
            runTask.ContinueWith(_ => completedEvent.Dispose());
            
            // The manager is stopped on every path, including after a normal completion.
            if (!await this.deployMgr.StopAsync().SuppressContextFlow())
            {
                Logger.TraceSource.Error($"DeploymentManager->Stop failed");
            }

            // Any index above 0 means the wait ended through the stop handle or the run's
            // completion rather than cancellation.
            if (setEventIndex > 0)
            {
                Logger.TraceSource.Information("DeploymentQueueTask is completed.");
            }

            // WaitTime is in milliseconds, as the logging division shows; for example, 60000 is
            // logged as 60sec and passed to Schedule unchanged.
            if (deployEventSink.WaitTime > 0)
            {
                Logger.TraceSource.Information($"Scheduling next execution in {deployEventSink.WaitTime / 1000}sec");
                try
                {

                    using (Task t = this.taskSchedulerService.GetTask(SfdConstants.Tasks.DeploymentQueuePath))
                    {
                        t.Schedule(deployEventSink.WaitTime);
                    }
                }
                catch (Exception e)
                {
                    Logger.TraceSource.Error($"Unable to schedule deployment queue task, err {e}");
                    return false;
                }
            }
            else
            {
                Logger.TraceSource.Information(
                    $"Since WaitTime is {deployEventSink.WaitTime}, next execution will be event driven.");
            }

            Logger.TraceSource.Information("Operation Complete");
            return true;
        }
    }
}
