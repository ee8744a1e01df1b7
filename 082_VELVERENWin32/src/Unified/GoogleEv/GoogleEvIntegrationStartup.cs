/*
 * Starts a non-forced Google Endpoint Verification sync each time the agent context reports a
 * logon session change while the agent runs in Device behaviour. The subscription lives until
 * Dispose, which unsubscribes it once.
 */
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Utilities;
using Microsoft.Extensions.Logging;
using System;
using System.Reactive.Linq;

namespace VELVEREN.Win32.Unified.GoogleEv
{
    public class GoogleEvIntegrationStartup : IDisposable
    {
        private readonly ILogger logger;
        private readonly IDisposable syncGoogleEvSubscription;
        private bool disposedValue;

        public GoogleEvIntegrationStartup(
            IHandleGoogleEvIntegration googleEvIntegration,
            IWin32TaskScheduler taskScheduler,
            ILogger<GoogleEvIntegrationStartup> logger)
        {
            this.logger = logger;
            syncGoogleEvSubscription = taskScheduler.AgentContext
                .Where(x => x.Event == Win32AgentEvent.SessionChange_Logon && x.AgentBehaviour == AgentBehaviourType.Device)
                .Subscribe(async x =>
                {
                    // The handler is an async lambda passed to Subscribe, so nothing awaits it;
                    // exceptions are caught and logged here instead of escaping the subscription.
                    try
                    {
                        await googleEvIntegration.SyncGoogleEvResourceIdsAsync(false).ConfigureAwait(false);
                    }
                    catch (Exception ex)
                    {
                        logger.LogError(ex, "Exception");
                    }
                });
        }

        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // disposedValue makes repeated Dispose calls no-ops.
            if (!disposedValue)
            {
                if (disposing)
                {
                    syncGoogleEvSubscription?.Dispose();
                }
                disposedValue = true;
            }
        }
    }
}
