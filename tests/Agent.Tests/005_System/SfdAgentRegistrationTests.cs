using EvviNo.Hub.SfdAgent.DI;
using EvviNo.Hub.SfdAgent.Deployment;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Agent.Tests.SfdAgentDI
{
    /// <summary>
    /// DeployCmd and the agent build the deployment engine from UseSfdAgent; the execution factory turns a plan's
    /// execution records into their steps.
    /// </summary>
    public class SfdAgentRegistrationTests
    {
        [Fact]
        public void TheExecutionFactoryMakesTheStepOfEachRecord()
        {
            using var provider = new ServiceCollection().AddLogging().UseSfdAgent().BuildServiceProvider();
            var factory = provider.GetRequiredService<IExecutionFactory>();

            Assert.IsType<DownloadExecItem>(factory.GetExecution(null, new ExecutionRecord { ExecutionId = ExecutionGuids.DownloadExecution }));
            Assert.IsType<DeployExecItem>(factory.GetExecution(null, new ExecutionRecord { ExecutionId = ExecutionGuids.DeployExecution }));
            Assert.Null(factory.GetExecution(null, new ExecutionRecord { ExecutionId = System.Guid.NewGuid() }));
        }

        [Fact]
        public void TheQueueThePlansAndTheProcessorShareOneDeploymentManager()
        {
            using var provider = new ServiceCollection().AddLogging().UseSfdAgent().BuildServiceProvider();
            var manager = provider.GetRequiredService<DeploymentManager>();

            Assert.Same(manager, provider.GetRequiredService<IDeploymentManager>());
            Assert.Same(manager, provider.GetRequiredService<IExecutionPlanCallback>());
            Assert.Same(manager, provider.GetRequiredService<IOperationQueue>());
        }
    }
}
