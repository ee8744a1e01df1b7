using EvviNo.Hub.SfdAgent.Diagnostics;

namespace EvviNo.Hub.SfdAgent.Deployment
{
    public static class OperationStatusExtensions
    {
        public static OperationStatus ToStatus(
            this OperationType operationType, uint state, ExecutionPlanState executionState, PendingState pendingState)
        {
            if (state == uint.MaxValue)
            {
                state = 0;
            }
            DeploymentState.Relocation.TraceStates(nameof(ToStatus), state);

            var status = OperationStatus.None;
            if (executionState == ExecutionPlanState.Queued)
            {
                status = OperationStatus.Queued;
            }
            else if (executionState == ExecutionPlanState.Active)
            {
                var userLogoff = DeploymentState.UserLogon.GetState(state);
                if (userLogoff == State.Pending)
                {
                    status = OperationStatus.LogoffWait;
                }
                else
                {
                    switch (pendingState)
                    {
                        case PendingState.UserSession:
                            status = OperationStatus.PendingUserSession;
                            break;
                        case PendingState.MaintenanceWindow:
                        case PendingState.Reschedule:
                            status = OperationStatus.PendingMaintenanceWindow;
                            break;
                        case PendingState.Repair:
                            status = OperationStatus.Repairing;
                            break;
                        case PendingState.User:
                            status = OperationStatus.PendingForUser;
                            break;
                        case PendingState.NetworkNotAllowed:
                            status = OperationStatus.NetworkNotAllowed;
                            break;
                        case PendingState.DiskSpaceNotAvailable:
                            status = OperationStatus.DiskSpaceNotAvailable;
                            break;
                        case PendingState.OnBattery:
                            status = OperationStatus.OnBattery;
                            break;
                        case PendingState.UserLogoff:
                            status = OperationStatus.LogoffWait;
                            break;
                        case PendingState.Expired:
                            status = OperationStatus.Expired;
                            break;
                        case PendingState.Paused:
                            status = OperationStatus.Paused;
                            break;
                    }
                }

                status = status.CombineWith(OperationStatus.InProgress);
            }
            else if (executionState == ExecutionPlanState.Pending ||
                    executionState == ExecutionPlanState.Deferred ||
                    executionState == ExecutionPlanState.Complete)
            {
                if (operationType == OperationType.Uninstall)
                {
                    var status0 = DeploymentState.PreInstallCheck.GetState(state);
                    if ((status0 != State.Pending) && (status0 != State.None))
                    {
                        state = DeploymentState.PreInstallCheck.GetUpdatedValue(state, status0.Invert());
                    }

                    var status1 = DeploymentState.Relocation.GetState(state);
                    if ((status1 != State.Pending) && (status1 != State.None))
                    {
                        state = DeploymentState.Relocation.GetUpdatedValue(state, status1.Invert());
                    }
                }

                if (executionState == ExecutionPlanState.Deferred)
                {
                    // reset Pending and Failed
                    for (DeploymentState index = DeploymentState.PreInstallCheck; index <= DeploymentState.Relocation; ++index)
                    {
                        var subStatus = index.GetState(state);
                        if ((subStatus == State.Pending) || (subStatus == State.Failed))
                        {
                            state = index.GetUpdatedValue(state, State.None);
                        }
                    }
                }

                switch (DeploymentState.PreInstallCheck.GetState(state))
                {
                    case State.Pending:
                        status = OperationStatus.PreInstallChecksPending;
                        break;
                    case State.Failed:
                        status = OperationStatus.PreInstallChecksFailed;
                        break;
                    case State.Success:
                        status = OperationStatus.PreInstallChecksSuccess;
                        break;
                }
                switch (DeploymentState.DownloadContent.GetState(state))
                {
                    case State.Pending:
                        status = OperationStatus.DownloadContentPending;
                        break;
                    case State.Failed:
                        status = OperationStatus.DownloadContentFailed;
                        break;
                    case State.Success:
                        status = OperationStatus.DownloadContentSuccess;
                        break;
                }
                switch (DeploymentState.FileActionsPreProcess.GetState(state))
                {
                    case State.Pending:
                        status = OperationStatus.FileActionsPreProcessPending;
                        break;
                    case State.Failed:
                        status = OperationStatus.FileActionsPreProcessFailed;
                        break;
                    case State.Success:
                        status = OperationStatus.FileActionsPreProcessSuccess;
                        break;
                }
                switch (DeploymentState.UserLogon.GetState(state))
                {
                    case State.Pending:
                        status = OperationStatus.UserLogonPending;
                        break;
                    case State.Failed:
                        status = OperationStatus.UserLogonFailed;
                        break;
                    case State.Success:
                        status = OperationStatus.UserLogonSuccess;
                        break;
                }
                switch (DeploymentState.FileActionsForUser.GetState(state))
                {
                    case State.Pending:
                        status = OperationStatus.FileActionsPostProcessPending;
                        break;
                    case State.Failed:
                        status = OperationStatus.FileActionsPostProcessFailed;
                        break;
                    case State.Success:
                        status = OperationStatus.FileActionsPostProcessSuccess;
                        break;
                }
                switch (DeploymentState.InstallApplication.GetState(state))
                {
                    case State.Pending:
                        status = OperationStatus.InstallApplicationPending;
                        break;
                    case State.Failed:
                        status = OperationStatus.InstallApplicationFailed;
                        break;
                    case State.Success:
                        status = OperationStatus.InstallApplicationSuccess;
                        break;
                }
                switch (DeploymentState.PostInstallCheck.GetState(state))
                {
                    case State.Pending:
                        status = OperationStatus.PostInstallChecksPending;
                        break;
                    case State.Failed:
                        status = OperationStatus.PostInstallChecksFailed;
                        break;
                    case State.Success:
                        status = OperationStatus.PostInstallChecksSuccess;
                        break;
                }
                switch (DeploymentState.InstalingApplication.GetState(state))
                {
                    case State.Pending:
                        status = OperationStatus.BootRestartPending;
                        break;
                    case State.Failed:
                        status = OperationStatus.InstallingApplicationFailed;
                        break;
                    case State.Success:
                        status = OperationStatus.InstallingApplicationSuccess;
                        break;
                }
                switch (DeploymentState.Relocation.GetState(state))
                {
                    case State.Pending:
                        status = OperationStatus.RelocationChecksPending;
                        break;
                    case State.Failed:
                        status = OperationStatus.RelocationChecksFailed;
                        break;
                    case State.Success:
                        status = OperationStatus.RelocationChecksSuccess;
                        break;
                }

                if (operationType == OperationType.Repair)
                {
                    switch (DeploymentState.PreInstallCheck.GetState(state))
                    {
                        case State.Pending:
                            status = OperationStatus.PreInstallChecksPending;
                            break;
                        case State.Failed:
                            status = OperationStatus.PreInstallChecksFailed;
                            break;
                        case State.Success:
                            status = OperationStatus.PreInstallChecksSuccess;
                            break;
                    }
                    switch (DeploymentState.UserLogon.GetState(state))
                    {
                        case State.Pending:
                            status = OperationStatus.UserLogonPending;
                            break;
                        case State.Failed:
                            status = OperationStatus.UserLogonFailed;
                            break;
                        case State.Success:
                            status = OperationStatus.UserLogonSuccess;
                            break;
                    }
                }

                if (executionState == ExecutionPlanState.Complete)
                {
                    status = status.CombineWith(OperationStatus.Completed);
                }
                else if (executionState == ExecutionPlanState.Deferred)
                {
                    status = status.CombineWith(OperationStatus.Deferred);
                }
            }
            else
            {
                Logger.TraceSource.Error($"{nameof(operationType)}: {operationType}, {nameof(state)}: {state}, " +
                                 $"{nameof(executionState)}: {executionState}, {nameof(pendingState)}: {pendingState}");
            }

            return status;
        }
    }
}
