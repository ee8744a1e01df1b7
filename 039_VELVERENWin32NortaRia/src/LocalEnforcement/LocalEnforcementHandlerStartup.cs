/*
 * Starts, at construction, a subscription to the scheduler's agent context stream. The stream is
 * filtered to logon session-change events, and each one runs the full local compliance check. The
 * subscription stays active until Dispose releases it. Dispose follows the standard pattern, so
 * calls after the first do nothing.
 */
using VELVEREN.Win32.Utilities;
using Microsoft.Extensions.Logging;
using System;
using System.Reactive.Linq;

namespace VELVEREN.Win32.NortaRia.LocalEnforcement
{
    public class LocalEnforcementHandlerStartup : IDisposable
    {
        private readonly IDisposable localEnforcementSubscription;

        private readonly ILogger<LocalEnforcementHandlerStartup> logger;

        private bool disposedValue;

        public LocalEnforcementHandlerStartup(LocalEnforcementHandler localEnforcementHandler, IWin32TaskScheduler taskScheduler, ILogger<LocalEnforcementHandlerStartup> logger)
        {
            this.logger = logger;
            // Subscribe receives an async void callback, so Rx does not wait for it. A new logon
            // event can start a check while an earlier one is still running. The try/catch keeps
            // exceptions from escaping the callback.
            localEnforcementSubscription = taskScheduler.AgentContext.Where((Win32AgentContext x) => x.Event == Win32AgentEvent.SessionChange_Logon).Subscribe(async delegate
            {
                try
                {
                    logger.LogDebug("Handling {SessionChangeLogon}", Win32AgentEvent.SessionChange_Logon);
                    await localEnforcementHandler.RunLocalPolicyComplianceCheckAsync().ConfigureAwait(continueOnCapturedContext: false);
                }
                catch (Exception ex)
                {
                    logger.LogError(ex, "Error running compliance check.");
                }
            });
        }

        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The disposedValue flag makes repeat calls harmless. The subscription is released only
        /// when disposing is true.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    localEnforcementSubscription?.Dispose();
                }
                disposedValue = true;
            }
        }
    }
}
