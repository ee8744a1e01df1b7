using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using EvviNo.Hub.Sdk.ClientPlatform.CommonUtilities;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace Agent.Tests.ClientPlatformCommonUtilities
{
    public class CommonUtilitiesTests
    {
        [Fact]
        public void ObjectIdsAreUniqueAndCarryTheirTime()
        {
            var before = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            var ids = Enumerable.Range(0, 1000).Select(_ => ObjectId.GenerateNewId().ToString()).ToList();
            var after = DateTimeOffset.UtcNow.ToUnixTimeSeconds();

            Assert.Equal(ids.Count, ids.Distinct().Count());
            foreach (var id in ids)
            {
                Assert.Matches("^[0-9a-f]{24}$", id);
                // The first 8 digits are the Unix seconds, the last 6 the milliseconds (as the Hub app reads them).
                var seconds = long.Parse(id.Substring(0, 8), NumberStyles.HexNumber);
                Assert.InRange(seconds, before, after);
                Assert.InRange(Convert.ToInt32(id.Substring(18), 16), 0, 999);
            }
        }

        [Fact]
        public async Task WaitOneAsyncTellsSignalTimeoutAndCancellation()
        {
            using (var signal = new ManualResetEvent(false))
            using (var semaphore = new Semaphore(1, 1))
            using (var cancellation = new CancellationTokenSource())
            {
                Assert.False(await signal.WaitOneAsync(0, CancellationToken.None));
                Assert.False(await signal.WaitOneAsync(50, CancellationToken.None));

                var waiting = signal.WaitOneAsync(CancellationToken.None);
                signal.Set();
                Assert.True(await waiting);

                // A semaphore is taken by the wait: the second waiter times out until it is released.
                Assert.True(await semaphore.WaitOneAsync(TimeSpan.FromSeconds(1), CancellationToken.None));
                Assert.False(await semaphore.WaitOneAsync(50, CancellationToken.None));

                var cancelled = semaphore.WaitOneAsync(cancellation.Token);
                cancellation.Cancel();
                await Assert.ThrowsAnyAsync<OperationCanceledException>(() => cancelled);
            }
        }

        [Fact]
        public void DebugContextsRaiseTheirLogsToDebug()
        {
            var saved = Utils.DebugContextValue;
            try
            {
                Utils.DebugContextValue = (uint)(Utils.DebugContextModes.HubHost | Utils.DebugContextModes.PipeHost);
                Assert.Equal(LogLevel.Debug, Utils.DebugContextToLogLevel(16u));
                Assert.Equal(LogLevel.Debug, Utils.DebugContextToLogLevel(2u));
                Assert.Equal(LogLevel.Trace, Utils.DebugContextToLogLevel((uint)Utils.DebugContextModes.LiteDbCacheProvider));
            }
            finally
            {
                Utils.DebugContextValue = saved;
            }
        }

        [Fact]
        public void InitializeKeepsWhatANullArgumentDoesNotReplace()
        {
            var logger = NullLoggerFactory.Instance.CreateLogger("test");
            Utils.Initialize(logger, null);
            Utils.Initialize(null, null);
            Assert.Same(logger, Utils.Logger);
        }
    }
}
