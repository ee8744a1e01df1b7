/*
 * Base for objects that react to the task scheduler's agent events: the constructor attaches both
 * handlers and Dispose detaches them.
 */
using System;
using System.Threading.Tasks;
using EvviNo.Hub.Win32Agent.Common.Util;

namespace VELVEREN.Win32.Utilities
{
    /// <summary>
    /// Base class for adding a listener to the OnWin32AgentEvent event of the <see cref="IWin32TaskScheduler"/>.
    /// ---
    /// Derived classes have to call the base constructor.
    /// </summary>
    public abstract class Win32AgentEventSubscriberBase : IDisposable
    {
        private bool isDisposed;

        protected IWin32TaskScheduler TaskScheduler
        {
            get;
            private set;
        }

        protected Win32AgentEventSubscriberBase(IWin32TaskScheduler taskScheduler)
        {
            Enforce.NotNull(taskScheduler, "taskScheduler");

            this.TaskScheduler = taskScheduler;
            // Handlers may run as soon as they are attached, which happens before a derived
            // constructor's body has executed.
            this.TaskScheduler.OnWin32AgentEvent += this.OnWin32AgentEventAsync;
            this.TaskScheduler.ResetBusinessThreads += this.OnResetBusinessThreadsAsync;
        }

        ~Win32AgentEventSubscriberBase()
        {
            this.Dispose(false);
        }

        protected abstract Task OnWin32AgentEventAsync(Win32AgentContext agentContext);

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Returns a completed task unless a derived class overrides it.
        /// </summary>
        protected virtual Task OnResetBusinessThreadsAsync()
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Handlers are removed only on an explicit Dispose and only once; the finalizer path just
        /// marks the object disposed. While the handlers are attached, the scheduler's events keep
        /// this object reachable.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing && !isDisposed)
            {
                TaskScheduler.OnWin32AgentEvent -= OnWin32AgentEventAsync;
                TaskScheduler.ResetBusinessThreads -= OnResetBusinessThreadsAsync;
            }

            isDisposed = true;
        }
    }
}
