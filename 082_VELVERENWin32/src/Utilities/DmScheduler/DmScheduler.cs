/*
 * Runs a device-management check-in right away and then arms a one-time timer for the next one,
 * stepping through a list of growing minute intervals until a cap on attempts is reached. Each run
 * passes itself as the timer callback, so scheduling is a chain of one-shot events rather than a
 * single recurring event. A single-slot semaphore serializes scheduling and unscheduling, which
 * share the attempt counter. Unscheduling drops every pending check-in event and resets the
 * counter, so the next schedule starts again from the shortest interval.
 */
using VELVEREN.Win32.Agent.Entity.TimerThread;
using VELVEREN.Win32.Unified.Handlers;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using EvviNo.Hub.Win32Agent.Common;

namespace VELVEREN.Win32.Utilities.DmScheduler
{
    public class DmScheduler : IDmScheduler
    {
        /// <summary>
        /// Intervals in minutes, indexed by the attempt counter; once the counter passes the end of
        /// the list, the last value (15) repeats.
        /// </summary>
        private readonly List<int> dmCheckInIntervals = new List<int>() { 2, 3, 5, 8, 13, 15 };
        private readonly ITimerTask timerTask;
        private readonly IUnifiedHandler unifiedHandler;
        private readonly ILogger<DmScheduler> logger;

        private int dmCheckInCounter;
        /// <summary>
        /// Caps follow-up scheduling: calls 1 to 6 wait 2, 3, 5, 8, 13 and 15 minutes, calls 7 to
        /// 13 all wait 15, and the 14th call still runs a check-in but schedules nothing further.
        /// </summary>
        private readonly int maxDmCheckInCount = 13;
        private readonly SemaphoreSlim semaphoreSlim = new SemaphoreSlim(1);

        public DmScheduler(ITimerTask timerTask,
                           IUnifiedHandler unifiedHandler,
                           ILogger<DmScheduler> logger)
        {
            this.timerTask = timerTask;
            this.unifiedHandler = unifiedHandler;
            this.logger = logger;
        }

        public async Task ScheduleDmCheckInAsync()
        {
            await semaphoreSlim.WaitAsync().ConfigureAwait(false);
            try
            {
                logger.LogInformation("Running Scheduled DmCheck In");
                // Started without awaiting, so scheduling does not wait for the check-in to
                // finish, and the catch below does not see the check-in's own failures.
                unifiedHandler.ForceDmCheckInAsync().Forget();

                if (dmCheckInCounter < maxDmCheckInCount)
                {
                    int interval = GetDmCheckInInterval();

                    // The callback is this method, so each timer firing runs another check-in and
                    // may schedule the next one; the event is OneTime because the chain re-arms it
                    // itself.
                    timerTask.SubscribeAsyncFromTime(
                        EventKey.DmCheckIn,
                        DateTime.UtcNow.AddMinutes(interval),
                        interval,
                        recurrence: Recurrence.OneTime,
                        ScheduleDmCheckInAsync);

                    // The counter has already been incremented at this point, so the first
                    // scheduled run logs 12 tries left.
                    logger.LogInformation("Next DM CheckIn is scheduled for {Interval} minutes from now with {TryCount} tries left",
                        interval,
                        maxDmCheckInCount - dmCheckInCounter);
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed in scheduling DMCheckIn.");
            }
            finally
            {
                semaphoreSlim.Release();
            }
        }

        public async Task UnScheduleDmCheckInAsync()
        {
            await semaphoreSlim.WaitAsync().ConfigureAwait(false);
            try
            {
                logger.LogInformation("Unsubscribing DM CheckIn.");
                // Removes every pending check-in event under this key, not only the latest one.
                timerTask.UnsubscribeAllEvents(EventKey.DmCheckIn);
                // Resetting here restarts the interval sequence at 2 minutes on the next
                // ScheduleDmCheckInAsync.
                dmCheckInCounter = 0;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed in unsubscribing DMCheckIn.");
            }
            finally
            {
                semaphoreSlim.Release();
            }
        }

        private int GetDmCheckInInterval()
        {
            // Clamps the index to the last entry: a counter of 9 reads index 5 (15 minutes).
            int index = Math.Min(dmCheckInCounter, dmCheckInIntervals.Count - 1);
            int result = dmCheckInIntervals[index];
            dmCheckInCounter++;
            return result;
        }
    }
}
