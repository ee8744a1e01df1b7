using System;
using System.Collections.Concurrent;
using System.Reflection;
using System.Security.Principal;
using System.Threading.Tasks;
using EvviNo.Hub.SfdAgent.Common;
using EvviNo.Hub.SfdAgent.Configuration;
using EvviNo.Hub.SfdAgent.DI;
using EvviNo.Hub.SfdAgent.Deployment;
using EvviNo.Hub.SfdAgent.Security;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Agent.Tests.SfdAgent
{
    /// <summary>
    /// When an operation's plan stops, the deployment manager settles the operation: a finished one is deleted from the
    /// queue when it is closed, a failed one stays for its retry.
    /// </summary>
    public class DeploymentManagerTests
    {
        [Theory]
        [InlineData(true, false)]
        [InlineData(false, true)]
        public async Task AFinishedOperationLeavesTheQueueAndAFailedOneStays(bool completed, bool stays)
        {
            using var provider = new ServiceCollection().AddLogging().UseSfdAgent()
                .AddSingleton<IWindowsIdentity>(sp => new ServiceAccountIdentity(sp.GetRequiredService<EvviNo.Hub.SfdAgent.Security.WindowsIdentity>()))
                .BuildServiceProvider();
            var manager = provider.GetRequiredService<DeploymentManager>();
            var stateStore = provider.GetRequiredService<IStateStore>();
            var context = new OperationContext(Guid.NewGuid(), OperationType.Install, stateStore);
            var plan = new StoppedPlan(completed);
            var contexts = (ConcurrentDictionary<IExecutionPlan, OperationContext>)typeof(DeploymentManager)
                .GetField("operationContexts", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(manager);
            contexts.TryAdd(plan, context);

            await manager.OnStopExecutingAsync(plan);
            context.Dispose();

            Assert.Equal(stays, stateStore.OpenRecord("Queue", context.OperationId.AsString(), true, out var record));
            record?.Dispose();
        }

        /// <summary>A plan that has run to its end, or failed.</summary>
        private sealed class StoppedPlan : ExecutionPlan
        {
            public StoppedPlan(bool completed) : base(Guid.NewGuid(), null, null)
            {
                if (completed)
                {
                    Complete();
                }
                else
                {
                    Abort();
                }
            }

            public override IExecutionItem GetExecution(ExecutionRecord executionRecord) => null;

            public override Task OnHubCacheAppUpdateAsync(IExecutionItem execution, string appId, bool isInstalled, SecurityIdentifier targetSid) => Task.CompletedTask;
        }
    }
}
