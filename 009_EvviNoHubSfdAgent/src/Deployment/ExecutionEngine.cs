/*
 * Drives an execution plan by starting its items concurrently from one loop and waiting for them
 * to finish. RunAsync pulls ready items from the plan and starts them without awaiting. Each
 * finished item reports through OnExecutionComplete, which queues it and sets an AutoResetEvent
 * that the loop waits on when it has nothing to do. SetExecutionPlan must be called before
 * RunAsync, and it hands the same event to the plan so the plan can also wake the loop. Once the
 * plan stops and nothing is pending, an aborted plan has its items rolled back in the order the
 * plan gives.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using EvviNo.Hub.SfdAgent.Common;
using EvviNo.Hub.SfdAgent.Diagnostics;
using EvviNo.Hub.Sdk.ClientPlatform.CommonUtilities;

namespace EvviNo.Hub.SfdAgent.Deployment
{
    public class ExecutionEngine : IExecutionCallback, IDisposable
    {
        /// <summary>
        /// Completing items may enqueue from any thread, and only the RunAsync loop dequeues.
        /// </summary>
        private readonly ConcurrentQueue<IExecutionItem> completed;
        /// <summary>
        /// An AutoResetEvent stays signaled until one wait consumes it, so a Set that arrives while
        /// the loop is busy makes the next wait return at once.
        /// </summary>
        private readonly AutoResetEvent controlEvent;
        /// <summary>
        /// The pending list is read and changed only inside RunAsync.
        /// </summary>
        private readonly List<IExecutionItem> pending;
        private IExecutionPlan executionPlan;

        public ExecutionEngine()
        {
            completed = new ConcurrentQueue<IExecutionItem>();
            pending = new List<IExecutionItem>();
            controlEvent = new AutoResetEvent(false);
        }

        /// <summary>
        /// The finalizer only marks the engine disposed; the event is left alone on this path.
        /// </summary>
        ~ExecutionEngine()
        {
            Dispose(false);
        }

        public bool IsDisposed { get; private set; }

        /// <summary>
        /// This can run on any thread. It dereferences executionPlan, so a plan must already be
        /// set.
        /// </summary>
        public void OnExecutionComplete(IExecutionItem execution)
        {
            completed.Enqueue(execution);

            Logger.TraceSource.Verbose($@"{executionPlan.Id}: {execution.GetType().Name}");

            controlEvent.Set();
        }

        public async Task RunAsync()
        {
            // Handle the start event
            var callback = executionPlan.GetCallback();

            if (callback != null)
            {
                await callback.OnStartExecutingAsync(executionPlan).SuppressContextFlow();
            }

            // This flag ensures Cancel is sent to the pending items only once, on the first pass
            // after the plan stops running.
            var sentCancellations = false;

            IExecutionItem execution;

            // Keep going while the execution plan is running or items are still pending
            while (executionPlan.IsRunning() || pending.Count > 0)
            {
                // Track if we queue anything this time through
                var queued = false;

                // If the plan has been cancelled send a cancel to each pending execution
                if (!executionPlan.IsRunning() && !sentCancellations)
                {
                    foreach (var testItem in pending)
                    {
                        testItem.Cancel();
                    }

                    // Cancelled items stay in pending, and the loop keeps running until each one
                    // reports completion.
                    sentCancellations = true;

                    // Marking work done skips the wait, so the next pass drains completions
                    // immediately.
                    queued = true;
                }

                // See if there are any new executions to run
                if (executionPlan.IsRunning())
                {
                    // Each item is added to pending before it is started, so its completion,
                    // drained later on this same loop, is found there.
                    while (executionPlan.GetNextExecution(out execution))
                    {
                        Logger.TraceSource.Verbose($"Execution Queue: {execution.GetType().Name}");

                        // Send the pre execution event
                        await executionPlan.OnBeforeExecutionAsync(execution).SuppressContextFlow();

                        // Add the execution to the pending list
                        pending.Add(execution);

                        // Start the execution without waiting for it
                        execution.ExecuteAsync(this).Forget();

                        queued = true;
                    }
                }

                // See if any new executions have completed
                while (GetNextCompletion(out execution))
                {
                    // Process changes that show up late
                    if (pending.Contains(execution))
                    {
                        pending.Remove(execution);

                        await executionPlan.OnAfterExecutionAsync(execution, true).SuppressContextFlow();

                        execution.Dispose();

                        queued = true;
                    }
                }

                if (!queued)
                {
                    // nothing else to do... wait till something happens
                    Logger.TraceSource.Verbose($"{executionPlan.Id} - Wait for more work.");

                    // There is no timeout or cancellation; only a completion or the plan setting
                    // the event wakes the loop.
                    await controlEvent.WaitOneAsync(CancellationToken.None).SuppressContextFlow();

                    Logger.TraceSource.Information($"{executionPlan.Id} - Wait done.");
                }
            }

            // Rollback runs only after every pending item has completed.
            if (executionPlan.IsAborted())
            {
                Logger.TraceSource.Information("Execution Aborted");

                executionPlan.GetCallback()?.OnStartRollback(executionPlan);

                // Send roll back events for any successful executions
                while (executionPlan.GetNextRollbackExecution(out execution))
                {
                    executionPlan.OnBeforeRollback(execution);

                    await execution.RollbackAsync().SuppressContextFlow();

                    executionPlan.OnAfterRollback(execution);

                    execution.Dispose();
                }

                executionPlan.GetCallback()?.OnStopRollback(executionPlan);
            }

            // Send the post plan event
            if (callback != null)
            {
                // The stop callback uses the callback captured at start and fires whether or not
                // the plan aborted.
                await callback.OnStopExecutingAsync(executionPlan).SuppressContextFlow();
            }
        }

        public void SetExecutionPlan(IExecutionPlan executionPlan)
        {
            this.executionPlan = executionPlan;
            // The plan gets the control event so it can wake a waiting loop when new work becomes
            // ready.
            this.executionPlan?.SetControlEvent(controlEvent);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only the control event is released, and only on an explicit Dispose; later calls do
        /// nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!IsDisposed)
            {
                if (disposing)
                {
                    // Dispose managed resources
                    controlEvent?.Dispose();
                }

                IsDisposed = true;
            }
        }

        private bool GetNextCompletion(out IExecutionItem execution)
        {
            // This never blocks and returns false when the queue is empty.
            return completed.TryDequeue(out execution);
        }
    }
}
