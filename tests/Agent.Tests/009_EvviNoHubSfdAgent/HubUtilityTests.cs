using System;
using System.IO;
using System.Xml.Serialization;
using EvviNo.Hub.HubApi.Apps;
using EvviNo.Hub.HubApi.TargetedUpdates;
using EvviNo.Hub.SfdAgent.Common;
using EvviNo.Hub.SfdAgent.Configuration;
using EvviNo.Hub.SfdAgent.DI;
using EvviNo.Hub.SfdAgent.Deployment;
using EvviNo.Hub.SfdAgent.Hub;
using EvviNo.Hub.SfdAgent.Schemas;
using EvviNo.Hub.SfdAgent.Security;
using Microsoft.Extensions.DependencyInjection;
using Xunit;
using OperationType = EvviNo.Hub.SfdAgent.Deployment.OperationType;

namespace Agent.Tests.SfdAgent
{
    /// <summary>
    /// The patch status the agent reports to the hub comes from the patch's operation and its deployment record.
    /// </summary>
    public class HubUtilityTests
    {
        [Fact]
        public void AnInstalledPatchWaitingForARebootIsReportedAsPendingReboot()
        {
            using var provider = new ServiceCollection().AddLogging().UseSfdAgent()
                .AddSingleton<IWindowsIdentity>(sp => new ServiceAccountIdentity(sp.GetRequiredService<WindowsIdentity>()))
                .BuildServiceProvider();
            var dmId = Guid.NewGuid();
            var writer = new StringWriter();
            new XmlSerializer(typeof(DeploymentManifest)).Serialize(writer, new DeploymentManifest
            {
                Identity = new DeploymentManifestIdentity { Id = dmId.ToString("B"), Name = "Patch", Version = "1.0" }
            });
            Assert.True(ActivatorUtilities.CreateInstance<DeploymentStore>(provider).AddDeploymentManifestXml(writer.ToString()));
            var stateStore = provider.GetRequiredService<IStateStore>();
            Assert.True(stateStore.OpenOrCreateRecord(Sids.GetSystemSid(), dmId.AsString(false), out var record));
            record.Dispose();

            using var context = new OperationContext(dmId, OperationType.Install, stateStore)
            {
                State = DeploymentState.ExecDeployment.GetUpdatedValue(0, State.True),
                OperationStatus = OperationStatus.DeploymentOperationSuspended,
                SuspendState = PendingState.Reboot
            };

            Assert.True(provider.GetRequiredService<HubUtility>().GetPatch(context, dmId, out var patch));
            Assert.Equal(DeploymentStage.PendingReboot, patch.Status);
            Assert.Equal(TargetedSystemUpdateStatusDetail.COMPLETE_PENDING_REBOOT, patch.StatusDetail);
        }
    }
}
