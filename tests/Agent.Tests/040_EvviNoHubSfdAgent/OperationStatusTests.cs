using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using EvviNo.Hub.HubApi.Apps;
using EvviNo.Hub.SfdAgent.Common;
using EvviNo.Hub.SfdAgent.Common.Converters;
using EvviNo.Hub.SfdAgent.Common.Security;
using EvviNo.Hub.SfdAgent.Deployment;
using EvviNo.Hub.SfdAgent.Hub;
using Microsoft.Extensions.Logging;
using Xunit;
using OperationStatus = EvviNo.Hub.SfdAgent.Deployment.OperationStatus;
using OperationType = EvviNo.Hub.SfdAgent.Deployment.OperationType;

namespace Agent.Tests.SfdAgentCommon
{
    /// <summary>
    /// The agent's packed operation status is reported to the Hub as a DeploymentStatus and a text.
    /// The text starts with the DeploymentStateType name, which the Hub protocol spells in more
    /// than one way, so only the stage part is compared.
    /// </summary>
    public class OperationStatusTests
    {
        [Fact]
        public void FinishedStagesReportTheirOutcome()
        {
            var status = (OperationStatus.DeploymentOperationSucceeded | OperationStatus.FinalDetectionSuccessful).ToDeploymentStatus(false, out var text);

            Assert.Equal(DeploymentStateType.Succeeded, status.DeploymentState);
            Assert.Equal(DeploymentStatus.LastStateOneofCase.FinalDetection, status.LastStateCase);
            Assert.Equal(FinalDetectionState.Succeeded, status.FinalDetection);
            Assert.EndsWith(" - Final Detection Succeeded", text);

            status = (OperationStatus.DeploymentOperationFailed | OperationStatus.RequirementsEvaluationFailed).ToDeploymentStatus(false, out text);
            Assert.Equal(RequirementsEvaluationState.Failed, status.RequirementsEvaluation);
            Assert.EndsWith(" - Requirements Evaluation Failed", text);
        }

        [Fact]
        public void DownloadAndExecutionStatesKeepTheirOwnSubStates()
        {
            var download = (OperationStatus.DeploymentOperationSuspended | OperationStatus.PendingNetworkConnectivity).ToDeploymentStatus(true, out var text);
            Assert.Equal(DownloadState.PendingNetwork, download.Download);
            Assert.Equal("Dependency - Download Network Down", text);

            var exec = OperationStatus.ExecDeploymentDeferred.ToDeploymentStatus(false, out text);
            Assert.Equal(DeploymentStateType.Queued, exec.DeploymentState);
            Assert.Equal(DeploymentExecutionState.DeploymentDeferred, exec.Execution);
            Assert.EndsWith(" - Execution Deferred", text);

            var retry = OperationStatus.DependenciesRetry.ToDeploymentStatus(false, out text);
            Assert.Equal(DependenciesState.PendingRetry, retry.Dependencies);
            Assert.EndsWith(" - Dependencies Retry", text);
        }

        [Fact]
        public void QueuedAndUnknownStatuses()
        {
            var none = OperationStatus.None.ToDeploymentStatus(true, out var text);
            Assert.Equal(OperationQueuedState.NotStarted, none.OperationQueued);
            Assert.EndsWith(" - Unstarted", text);
            Assert.DoesNotContain("Dependency", text);

            var aborted = OperationStatus.ParentDeploymentFailed.ToDeploymentStatus(false, out text);
            Assert.Equal(OperationQueuedState.DeploymentAborted, aborted.OperationQueued);
            Assert.EndsWith(" - Deployment Aborted", text);

            Assert.Null(((OperationStatus)0x10000000).ToDeploymentStatus(false, out text));
            Assert.Equal("UNKNOWN", text);
        }

        [Fact]
        public void StatusParts()
        {
            var status = OperationStatus.DeploymentOperationSuspended | OperationStatus.DownloadContentFailed;
            Assert.Equal(OperationStatus.DeploymentOperationSuspended, status.GetOperation());
            Assert.Equal(OperationStatus.DownloadContentFailed, status.GetState());
            Assert.Equal(ExecutionPlanState.Suspended, status.ToExecutionState());
            Assert.Equal(ExecutionPlanState.Unstarted, OperationStatus.FirstDetectionInProgress.ToExecutionState());
            Assert.True(OperationStatus.FirstDetectionFailed.IsFailed());
            Assert.True(OperationStatus.FirstDetectionInProgress.IsStarted());
            Assert.True(OperationStatus.FinalDetectionSuccessful.IsSucceeded());

            Assert.Equal(EvviNo.Hub.HubApi.Apps.OperationType.Uninstall, OperationType.Uninstall.ToHubApiAction());
            Assert.Equal(EvviNo.Hub.HubApi.Apps.OperationType.None, OperationType.None.ToHubApiAction());
        }

        [Fact]
        public void StagesArePackedTwoBitsEach()
        {
            uint code = 0;
            StateExtensions.SetStateValue(ref code, DeploymentState.Dependencies, State.True);
            StateExtensions.SetStateValue(ref code, DeploymentState.DownloadContent, State.InProgress);
            StateExtensions.SetStateValue(ref code, DeploymentState.Dependencies, State.False);

            Assert.Equal(State.False, DeploymentState.Dependencies.GetState(code));
            Assert.True(DeploymentState.Dependencies.IsDone(code));
            Assert.False(DeploymentState.DownloadContent.IsDone(code));
            Assert.Equal(State.Unstarted, DeploymentState.FinalDetection.GetState(code));
            Assert.True(DeploymentState.DependencyEvalDetection.IsDependencyState());
        }

        [Fact]
        public void ManifestIdsRoundTripAsBracedUpperCase()
        {
            var id = Guid.NewGuid();
            Assert.Equal("{" + id.ToString().ToUpper() + "}", id.AsString());
            Assert.Equal(id, id.AsString().FromString());
            Assert.False("not-a-guid".FromString(out var none));
            Assert.Equal(Guid.Empty, none);
        }

        [Fact]
        public void TextValuesConvertToNullableTypesAndVersions()
        {
            Assert.Equal(3, "3".CastTo<int?>());
            Assert.Equal(OperationType.Uninstall, "Uninstall".CastTo<OperationType?>());
            Assert.True(VersionConverter.TryParse("1.2.3", out var version));
            Assert.Equal(new Version(1, 2, 3, 0), version);
            Assert.False(VersionConverter.TryParse("1.-2", out version));
        }

        [Fact]
        public void AppInfoNamesDoNotFollowTheUsersCulture()
        {
            var culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("tr-TR");
            try
            {
                Assert.Equal("isInstalled", new PascalCaseNamingStrategy().GetPropertyName("IsInstalled", false));
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void LoggedTextLosesUrlsAndSecrets()
        {
            var text = UrlSanitizer.SanitizeForLogging("GET https://user:pw@cdn.example/app.msi?token=abc failed; retry token=xyz");
            Assert.Equal("GET cdn.example failed; retry token=<redacted>", text);
            Assert.Equal("ftp://host/x", UrlSanitizer.StripUserCredentials("ftp://me:p@ss@host/x"));
        }

        [Fact]
        public void CriticalMessagesReachTheTraceAsErrors()
        {
            var trace = new StringWriter();
            var listener = new TextWriterTraceListener(trace);
            Trace.Listeners.Add(listener);
            try
            {
                new CommonTraceLogger().Log(LogLevel.Critical, "Hub settings could not be read.");
                Trace.Flush();
            }
            finally
            {
                Trace.Listeners.Remove(listener);
            }

            Assert.Contains("Error: 0 : Hub settings could not be read.", trace.ToString());
        }
    }
}
