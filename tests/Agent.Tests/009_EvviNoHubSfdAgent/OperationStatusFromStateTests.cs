using EvviNo.Hub.SfdAgent.Deployment;
using Xunit;

namespace Agent.Tests.SfdAgent
{
    /// <summary>
    /// An operation's packed stage states (two bits a stage) and its plan's state give the status the agent reports.
    /// </summary>
    public class OperationStatusFromStateTests
    {
        private static uint Stages(params (DeploymentState stage, State value)[] stages)
        {
            var code = 0u;
            foreach (var (stage, value) in stages)
            {
                code = stage.GetUpdatedValue(code, value);
            }

            return code;
        }

        [Fact]
        public void TheLastStageWithAStateGivesTheStatus()
        {
            var downloading = Stages((DeploymentState.FirstDetection, State.False), (DeploymentState.DownloadContent, State.InProgress));
            Assert.Equal(OperationStatus.DownloadContentInProgress,
                OperationType.Install.ToStatus(downloading, ExecutionPlanState.Running, PendingState.None));

            var installed = Stages((DeploymentState.ExecDeployment, State.True), (DeploymentState.FinalDetection, State.True));
            Assert.Equal(OperationStatus.DeploymentOperationSucceeded | OperationStatus.FinalDetectionSuccessful,
                OperationType.Install.ToStatus(installed, ExecutionPlanState.Completed, PendingState.None));

            Assert.Equal(OperationStatus.DeploymentOperationQueued,
                OperationType.Install.ToStatus(uint.MaxValue, ExecutionPlanState.Unstarted, PendingState.None));
        }

        [Fact]
        public void ASuspendedOperationReportsWhatItWaitsFor()
        {
            var code = Stages((DeploymentState.ExecDeployment, State.True));
            Assert.Equal(OperationStatus.DeploymentOperationSuspended | OperationStatus.PendingReboot,
                OperationType.Install.ToStatus(code, ExecutionPlanState.Suspended, PendingState.Reboot));

            // A failed download waiting for its retry is not reported as failed.
            code = Stages((DeploymentState.SanitizeCache, State.True), (DeploymentState.DownloadContent, State.False));
            Assert.Equal(OperationStatus.DeploymentOperationSuspended | OperationStatus.SanitizeCacheSuccessful,
                OperationType.Install.ToStatus(code, ExecutionPlanState.Suspended, PendingState.None));
        }

        [Fact]
        public void AnUninstallSucceedsWhenTheFinalDetectionNoLongerFindsTheApp()
        {
            var code = Stages((DeploymentState.ExecDeployment, State.True), (DeploymentState.FinalDetection, State.False));
            Assert.Equal(OperationStatus.DeploymentOperationSucceeded | OperationStatus.FinalDetectionSuccessful,
                OperationType.Uninstall.ToStatus(code, ExecutionPlanState.Completed, PendingState.None));
        }
    }
}
