using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Agent.Tests.TaskSchedulerEngine;
using Core.Model;
using Core.Provider;
using EvviNo.Hub.HubApi.Apps;
using EvviNo.Hub.HubApi.Enrollment;
using EvviNo.Hub.HubApi.TargetedUpdates;
using EvviNo.Hub.Sdk.ClientPlatform.Api;
using EvviNo.Hub.Win32Agent.Business.Events.AppDeploymentOperations;
using EvviNo.Hub.Win32Agent.Business.Events.AppDeploymentOperations.AppReboot;
using EvviNo.Hub.Win32Agent.Business.Events.AppDeploymentOperations.Enums;
using EvviNo.Hub.Win32Agent.Business.Events.AppDeploymentOperations.Extension;
using EvviNo.Hub.Win32Agent.Business.Events.DownloadProgress;
using EvviNo.Hub.Win32Agent.Business.HubHandlers;
using EvviNo.Hub.Win32Agent.Business.HubHandlers.TargetedSystemUpdates;
using EvviNo.Hub.Win32Agent.Business.RootOfTrust;
using EvviNo.Hub.Win32Agent.ClientCommunication;
using EvviNo.Hub.Win32Agent.ClientCommunication.Client;
using EvviNo.Hub.Win32Agent.ClientCommunication.Events.AppDeploymentOperations.Enums;
using EvviNo.Hub.Win32Agent.ClientCommunication.Events.AppDeploymentOperations.Extension;
using EvviNo.Hub.Win32Agent.ClientCommunication.Events.GDPR;
using EvviNo.Hub.Win32Agent.Common.FuncResult;
using EvviNo.Hub.Win32Agent.DI;
using LanvaRen.UEM.SchemaRegistry.V1.Uem;
using LanvaRen.UEM.SyncML.Generator.Interfaces;
using LanvaRen.UEM.SyncML.Generator.Model.Api.Hub;
using LanvaRen.UEM.SyncML.Generator.Model.Api.TargetedSystemUpdate;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Win32;
using Newtonsoft.Json;
using VELVEREN.Win32.Agent.Entity.Ipc;
using VELVEREN.Win32.Agent.Entity.Process;
using VELVEREN.Win32.Agent.Entity.TimerThread;
using VELVEREN.Win32.Unified.Handlers;
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.DeviceEventPublisherContract;
using VELVEREN.Win32.Utilities.FeatureHelper;
using VELVEREN.Win32.Utilities.RebootManagement.Interfaces;
using Xunit;
using OperationType = EvviNo.Hub.HubApi.Apps.OperationType;
using PolicyData = EvviNo.Hub.HubApi.Apps.PolicyData;

namespace Agent.Tests.Win32Agent
{
    public class Win32AgentTests
    {
        [Fact]
        public async Task CollectLogsMessage_IsRoutedByTheFactoryToTheAgentLogCollection()
        {
            var ipcHelper = new RecordingIpcHelper();
            var services = new ServiceCollection().AddLogging().AddSingleton<IIpcHelper>(ipcHelper);
            services.AddWin32AgentMessageHandlerDependencies();

            using (var provider = services.BuildServiceProvider())
            {
                var handler = provider.GetRequiredService<IHubMessageHandlerFactory>().GetHandler("Evteto.Hub.CollectLogs");
                await handler.HandleMessageAsync(new HubMessage { Name = "Evteto.Hub.CollectLogs" });
            }

            Assert.Equal((IpcTypes)38, ipcHelper.Sent.Single().IpcTypes);
        }

        [Fact]
        public void DeploymentOperation_MapsToTheStatusShownInTheHub()
        {
            var failedUninstall = new DeploymentOperation { Action = OperationType.Uninstall, State = OperationStateType.OperationAborting };
            var finishedUninstall = new DeploymentOperation { Action = OperationType.Uninstall, State = OperationStateType.OperationCompleted };
            var unstarted = new DeploymentOperation { Action = OperationType.Install, State = OperationStateType.OperationUndefined };

            Assert.Equal(ApplicationDeploymentStatus.UninstallFailed, failedUninstall.GetStatus(isInstalled: true));
            Assert.Equal(ApplicationDeploymentStatus.Uninstalled, finishedUninstall.GetStatus(isInstalled: false));
            Assert.Equal(ApplicationDeploymentStatus.Unknown, unstarted.GetStatus(isInstalled: true));
        }

        [Fact]
        public void DeploymentStatus_MapsItsLastStageToTheAppStatusOfTheAppList()
        {
            var failedEligibility = new DeploymentStatus { DeploymentState = DeploymentStateType.Failed, FirstDetection = FirstDetectionState.Failed };
            var waitingForReboot = new DeploymentStatus { DeploymentState = DeploymentStateType.Suspended, Execution = DeploymentExecutionState.PendingReboot };
            var downloading = new DeploymentStatus { DeploymentState = DeploymentStateType.Queued, Download = DownloadState.Downloading };
            var succeeded = new DeploymentStatus { DeploymentState = DeploymentStateType.Succeeded, FinalDetection = FinalDetectionState.Succeeded };

            Assert.Equal(AppStatus.DEVICE_ELIGIBILITY_CHECK_FAILED, failedEligibility.ToAppStatus());
            Assert.Equal(AppStatus.PENDING_REBOOT, waitingForReboot.ToAppStatus());
            Assert.Equal(AppStatus.DOWNLOAD_IN_PROGRESS, downloading.ToAppStatus());
            Assert.Equal(AppStatus.MANAGED, succeeded.ToAppStatus());
        }

        [Fact]
        public void JwksConfiguration_ReadsTheSignedResourceTypesByName()
        {
            var config = JsonConvert.DeserializeObject<ResourceSigningDeviceConfigurationV1Model>(
                "{\"resource_signing_enabled\":true,\"signed_resource_types\":[\"Application\",\"Script\"],\"jwks_urls\":[\"https://localhost/jwks\"]}");

            Assert.True(config.ResourceSigningEnabled);
            Assert.Equal(new[] { ResourceSigningSignedResourceType.Application, ResourceSigningSignedResourceType.Script }, config.SignedResourceTypes);
            Assert.Equal("Application,Script", string.Join(",", config.SignedResourceTypes));
        }

        [Fact]
        public async Task DownloadProgressAndAppAlert_AreEachScheduledOnTheTimerThread()
        {
            Func<string, object[], object> answer = (name, args) => null;
            using (var timerTask = EnrolledStart.Build<TimerTask>(answer))
            {
                await EnrolledStart.Build<DownloadProgressHandler>(answer, timerTask).HandleDownloadProgress(new DownloadProgress { ProductCode = "p1", State = DownloadState.Downloading });
                await EnrolledStart.Build<AppAlertChangeCoordinator>(answer, timerTask).EnqueueApplicationDataAlertAsync(new ApplicationData { ProductCode = "p1" });

                // The download progress five minutes on, the batched app alerts one minute on.
                Assert.InRange((timerTask.GetEventInfoBySubscriptionId(1).DateTime - DateTimeOffset.UtcNow).TotalMinutes, 4.9, 5);
                Assert.InRange((timerTask.GetEventInfoBySubscriptionId(2).DateTime - DateTimeOffset.UtcNow).TotalMinutes, 0.9, 1);
                Assert.Equal(1, timerTask.GetThreadCountByEventKey(EventKey.DownloadProgress));
            }
        }

        [Fact]
        public async Task GdprPages_ShowOnlyTheConsentStillPending()
        {
            var settings = new Dictionary<string, string> { ["ShowPrivacyScreen"] = "true", ["IsPrivacyAccepted_S-1-5-21-7"] = "true", ["CollectAnalytics"] = "true" };
            EnrollmentRequest sent = null;
            await EnrolledStart.Build<GDPRDataHandler>((name, args) =>
                name == nameof(IAgentSettingsProvider.GetSettingsAsync) ? (settings.TryGetValue((string)args[0], out var value) ? new AgentSettingModel { Key = (string)args[0], Value = value } : null)
                : name == nameof(IGDPRUiHandler.HandleGdprUserResponseAsync) ? sent = (EnrollmentRequest)args[0]
                : name == nameof(IUserMapProvider.GetActiveUserSidAsync) ? "S-1-5-21-7"
                : (object)true).ShowGDPRPageAndUpdateinDBAsync();

            // Privacy was accepted: only the analytics page is asked for.
            Assert.Equal(EnrollmentField.AnalyticsPrivacyPageEnabled, Assert.Single(sent.DataField).Field);
        }

        [Fact]
        public async Task TargetedSystemUpdateRefresh_ThatThrows_IsReportedAsFailed()
        {
            var update = Guid.NewGuid().ToString();
            var handler = EnrolledStart.Build<TargetedSystemUpdateDetailsHandler>((name, args) =>
                name == nameof(IHandleCommunication.GetDataAsync) ? new TargetedSystemUpdateData { DeploymentVersionUuid = Guid.NewGuid().ToString() }
                : name == nameof(ITargetedSystemUpdatePayloadProvider.GetTargetedSystemUpdatePayloadAsync) ? Result.Ok(new List<TargetedSystemUpdateDetails> { new TargetedSystemUpdateDetails() })
                : name == nameof(IHubPayloadGenerator.GenerateSystemUpdatePayload) ? new TargetedSystemUpdateResponse { ContentManifests = { "<ContentManifest />" } }
                : (object)Task.FromException<ProcessResult>(new IOException("The disk is full.")));

            var result = await handler.HandleRefreshTargetedSystemUpdateDetailsAsync(new RefreshAppDetails { ProductCode = update, ResourceType = RefreshDetailsResourceType.TargetedSystemUpdate });

            Assert.Equal((false, VELVEREN.Win32.Agent.Entity.AppMetadata.AppStatus.Fail), result);
        }

        [Fact]
        public async Task AppRebootDelay_OfDaysAndHoursOnly_IsRejectedAsInvalid()
        {
            var calls = new List<string>();
            var handler = EnrolledStart.Build<ResourceRebootHandler>((name, args) =>
            {
                calls.Add(name);
                return name == nameof(IFeatureHelper.IsFeatureEnabledAsync) ? (object)true : null;
            });
            var app = new ApplicationData { Stage = DeploymentStage.PendingReboot, PolicyInfo = new PolicyData { RestartInfo = new RestartData { DelayAfter = "1:2" } } };

            // Days[:Hours:Minutes:Seconds]; an invalid delay, as any, asks for the reboot now (the manager here records the call only).
            Assert.True(await handler.HandleRebootsAsync(app));
            Assert.Contains(nameof(IManageReboots.InitiateRebootAsync), calls);
        }

        [Fact]
        public async Task AppFailureEvent_CarriesTheExitCodeOfItsOwnAppOnly()
        {
            var published = new List<EventLog>();
            var plugin = EnrolledStart.Build<Win32AgentPlugin>((name, args) =>
            {
                if (name == nameof(IDeviceEventsPublisherToConsole.PublishEventAsync))
                {
                    published.AddRange((IEnumerable<EventLog>)args[0]);
                }

                return name == nameof(IFeatureHelper.IsFeatureEnabledAsync) ? (string)args[0] == "DeviceEventPublishingFeatureFlag"
                    : name == nameof(IUnifiedHandler.FetchDeviceUuidAsync) ? "DEVICE-1"
                    : (object)true;
            });
            ExAppStatus Status(string app, ExExecutionState state, string description) => new ExAppStatus
            {
                ProductCode = app, ApplicationName = app, DeploymentType = "Install", ExecutionState = state, Description = description,
                DeploymentStatus = new DeploymentStatus { DeploymentState = DeploymentStateType.Failed },
            };

            await plugin.HandleExAppStatusAsync("1", "ExAppStatus", "a", null, Status("a", ExExecutionState.Transition, "Installer exit code 1603"));
            await plugin.HandleExAppStatusAsync("2", "ExAppStatus", "b", null, Status("b", ExExecutionState.End, "Install failed"));

            Assert.DoesNotContain("1603", JsonConvert.SerializeObject(Assert.Single(published)));
        }

        private sealed class RecordingIpcHelper : IIpcHelper
        {
            public List<IpcEntity> Sent { get; } = new List<IpcEntity>();

            public IpcResponse DelegateToIpc(IpcEntity ipcEntity) => Record(ipcEntity);

            public Task<IpcResponse> DelegateToIpcAsync(IpcEntity ipcEntity) => Task.FromResult(Record(ipcEntity));

            public Task<bool> CheckAndStartIpcAsync() => Task.FromResult(true);

            public Task<string> GetValueFromHkcuRegistryAsync(string subkeyGeneral, string key) => Task.FromResult<string>(null);

            public Task<bool> DeleteKeyFromHkcuRegistryAsync(string subkeyGeneral, string key) => Task.FromResult(false);

            public Task<bool> UpdateRegistryKeyForHkcuAsync(string subKeyGeneral, string key, string value, RegistryValueKind type) => Task.FromResult(false);

            public Task<HubResponse> HandleHubIpcRequestAsync<T>(HubMessage hubMessage, Func<IpcEntity, Task<IpcResponse>> handler) => Task.FromResult(new HubResponse());

            public IpcResponse DelegateToSystemProcessIpc(IpcEntity ipcEntity) => Record(ipcEntity);

            public Task<IpcResponse> DelegateToSystemProcessIpcAsync(IpcEntity ipcEntity) => Task.FromResult(Record(ipcEntity));

            private IpcResponse Record(IpcEntity ipcEntity)
            {
                Sent.Add(ipcEntity);
                return new IpcResponse();
            }
        }
    }
}
