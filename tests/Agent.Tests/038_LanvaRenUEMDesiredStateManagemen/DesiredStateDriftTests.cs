using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using EvviNo.Hub.DeviceState;
using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Entity.DeviceState;
using DeviceSegmentEntity = LanvaRen.UEM.DesiredStateManagement.Entity.DeviceState.DeviceSegmentEntity;
using DeviceStateEntity = LanvaRen.UEM.DesiredStateManagement.Entity.DeviceState.DeviceStateEntity;
using GlobalOverrideEntity = LanvaRen.UEM.DesiredStateManagement.Entity.GlobalOverride.GlobalOverrideEntity;
using LanvaRen.UEM.DesiredStateManagement.Entity.Overrides;
using LanvaRen.UEM.DesiredStateManagement.Entity.ResourceValidation;
using LanvaRen.UEM.DesiredStateManagement.Messaging;
using LanvaRen.UEM.DesiredStateManagement.Messaging.Contracts.Onboarding;
using LanvaRen.UEM.DesiredStateManagement.Provider.ResourceValidation;
using LanvaRen.UEM.DesiredStateManagement.Result.Generic;
using LanvaRen.UEM.DesiredStateManagement.Services.DesiredState;
using LanvaRen.UEM.DesiredStateManagement.Services.DesiredState.DriftActionProcessors;
using LanvaRen.UEM.DesiredStateManagement.Services.DesiredState.DriftActionProcessors.ProcessorExecutionPolicies;
using LanvaRen.UEM.DesiredStateManagement.Services.DeviceState;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Agent.Tests.DesiredStateManagement
{
    public class DesiredStateDriftTests
    {
        private static readonly Guid AppUuid = Guid.NewGuid();

        [Fact]
        public async Task EntitledAppMissingFromTheDeviceGetsAnInstallActionThatIsStored()
        {
            var host = new DsmTestHost();

            var actions = await CalculateDriftAsync(host, installedVersion: null);

            var install = Assert.Single(actions);
            Assert.Equal("INSTALL", install.Action);
            Assert.Equal(AppUuid, install.ResourceUuid);
            var stored = Assert.Single((IEnumerable<ActionEntity>)host.Actions.Calls.Single(c => c.Method == "SaveAsync").Args[0]);
            Assert.Equal(install.ActionUuid, stored.ActionUuid);
            Assert.Equal(ActionStatusReason.ResourceAssigned, stored.StatusReason);
            Assert.Contains(host.DesiredStatePublisher.Calls, c => c.Method == "PublishAsync");
        }

        [Fact]
        public async Task AppInstalledAtTheEntitledVersionNeedsNoAction()
        {
            var actions = await CalculateDriftAsync(new DsmTestHost(), installedVersion: "2.0.0.0");

            Assert.Empty(actions);
        }

        [Fact]
        public async Task AppInstalledAtAnOlderVersionIsUpgraded()
        {
            var actions = await CalculateDriftAsync(new DsmTestHost(), installedVersion: "1.5.0.0");

            var install = Assert.Single(actions);
            Assert.Equal("INSTALL", install.Action);
        }

        [Fact]
        public async Task AProfileAttachedToAnEntitledAppIsNotRemovedWhateverTheCaseOfItsUuid()
        {
            var profileUuid = Guid.NewGuid();
            var entitlements = Entitlements();
            entitlements.Resources.Single().Properties["app_settings_profile_uuid"] = profileUuid.ToString();
            entitlements.SupportedTypes.Add(ResourceType.PROFILES);
            var device = Device(installedVersion: "2.0.0.0");
            var installed = new { ProfileUuid = profileUuid.ToString().ToUpperInvariant(), Version = "1", IsManaged = true };
            device.Segments["profile"] = new DeviceSegmentEntity { Attributes = new SafeNameValueMap<object> { ["installed_profiles"] = new object[] { installed } } };

            var (actions, _) = await new DsmTestHost().Build().GetRequiredService<IDifferentialCalculator>()
                .CalculateDriftAsync(entitlements, device, 4 * 60 * 60, new List<ResourceType>(), CancellationToken.None);

            Assert.Empty(actions);
        }

        [Fact]
        public async Task ARemovalThatResourceValidationAllowsIsNotBlocked()
        {
            var host = new DsmTestHost();
            var validation = new Fake<IResourceValidationProvider>();
            var remove = new ResourceAction(null) { ResourceUuid = Guid.NewGuid(), Action = "REMOVE", Type = ResourceType.APPS };
            var allowed = new List<ResourceValidationResponse> { new ResourceValidationResponse { ResourceUuid = remove.ResourceUuid, Action = ResourceValidationAction.ALLOWED } };
            validation.Handlers["ValidateResourceAsync"] = _ => Task.FromResult(Result<List<ResourceValidationResponse>>.Ok(allowed));

            await host.Build(s => s.AddSingleton(validation.Object)).GetRequiredService<IDriftOutputProcessor>().ProcessDriftOutputToGenerateActionsAsync(
                Device(installedVersion: null), new[] { new DriftOutput { ResourceActions = new[] { remove } } }, Entitlements(), new DesiredResources(), 4 * 60 * 60, new List<ResourceType>(), CancellationToken.None);

            Assert.Single(validation.Calls);
            Assert.NotEqual(ActionStatus.BLOCKED, remove.Status);
        }

        [Fact]
        public async Task AnAppRemovalWithoutAPackageIdentifierIsKeptWhileAnAppIsEntitledOnDemand()
        {
            var entitlements = Entitlements();
            entitlements.Resources.Single().Properties["deployment_mode"] = "ON_DEMAND";
            var remove = new ResourceAction(null) { ResourceUuid = Guid.NewGuid(), Action = "REMOVE", Type = ResourceType.APPS };

            var actions = await new DsmTestHost().Build().GetRequiredService<IDriftOutputProcessor>().ProcessDriftOutputToGenerateActionsAsync(
                Device(installedVersion: null), new[] { new DriftOutput { ResourceActions = new[] { remove } } }, entitlements, new DesiredResources(), 4 * 60 * 60, new List<ResourceType>(), CancellationToken.None);

            Assert.Equal(remove.ResourceUuid, Assert.Single(actions).ResourceUuid);
        }

        [Fact]
        public async Task AnOnboardingWorkflowOnADeviceWithoutAWorkflowSegmentIsPublishedAsNotStarted()
        {
            var onboarding = new Fake<IOnboardingStateChangePublisher>();
            var workflow = new MutableDesiredResource().SetUuid(Guid.NewGuid()).SetType(ResourceType.WORKFLOWS)
                .SetProperties(new Dictionary<string, string> { ["deployment_mode"] = "ONBOARDING", ["version"] = "1" });
            var entitlements = Entitlements();
            entitlements.SupportedTypes.Add(ResourceType.WORKFLOWS);

            await new DsmTestHost().Build(s => s.AddSingleton(onboarding.Object)).GetRequiredService<IDriftOutputProcessor>().ProcessDriftOutputToGenerateActionsAsync(
                Device(installedVersion: null), new DriftOutput[0], entitlements, new DesiredResources { AutoResources = { workflow } }, 4 * 60 * 60, new List<ResourceType>(), CancellationToken.None,
                new Dictionary<string, string> { ["WindowsOnboardingEntitlementsInWorkflowsFeatureFlag"] = "true" });

            var detail = (OnboardingDetail)onboarding.Calls.Single(c => c.Method == "PublishAsync").Args[1];
            Assert.Equal(OnboardingStatus.IN_PROGRESS, detail.Status);
            Assert.Equal("NOT_STARTED", Assert.Single(detail.Resources).Status);
        }

        [Fact]
        public async Task AProcessorWithoutAnExecutionPolicyRuns()
        {
            var processor = new Fake<IDriftActionProcessor>();
            processor.Handlers["get_ProcessorName"] = _ => "UnlistedProcessor";
            var factory = new DriftActionProcessorExecutionPoliciesFactory(new IDriftActionProcessorExecutionPolicy[0], NullLogger<DriftActionProcessorExecutionPoliciesFactory>.Instance);

            await new DriftActionProcessorPipeline(new[] { processor.Object }, factory, NullLogger<DriftActionProcessorPipeline>.Instance)
                .ExecuteAsync(new List<ResourceAction>(), Entitlements(), Device(installedVersion: null), new List<DesiredResource>(), CancellationToken.None);

            Assert.Contains(processor.Calls, c => c.Method == "ProcessActionsAsync");
        }

        [Fact]
        public void TheCertificateSegmentAsksForTheCertificateSchema()
        {
            Assert.Equal(new[] { "avro://device_ns/certificate" }, DeviceStateSegmentHelper.GetSchemasForSegments(new[] { "certificate" }));
        }

        private static async Task<List<ResourceAction>> CalculateDriftAsync(DsmTestHost host, string installedVersion)
        {
            var calculator = host.Build().GetRequiredService<IDifferentialCalculator>();
            var (actions, _) = await calculator.CalculateDriftAsync(Entitlements(), Device(installedVersion), 4 * 60 * 60, new List<ResourceType>(), CancellationToken.None);
            return actions.ToList();
        }

        private static ResourcesResponse Entitlements() => new ResourcesResponse
        {
            Resources = new List<Resource>
            {
                new Resource
                {
                    Uuid = AppUuid,
                    Type = ResourceType.APPS,
                    AssignmentStatus = AssignmentStatus.Published,
                    Properties = new Dictionary<string, string>
                    {
                        ["package_identifier"] = "Contoso.Notes",
                        ["version"] = "2.0.0.0",
                        ["display_name"] = "Notes",
                    },
                },
            },
            ResourceActions = new List<ResourceAction>(),
            SupportedTypes = new List<ResourceType> { ResourceType.APPS },
            Overrides = new List<OverrideModel>(),
            GlobalOverrides = new List<GlobalOverrideEntity>(),
            MetaData = new Dictionary<string, string>(),
        };

        internal static DeviceStateEntity Device(string installedVersion)
        {
            var installed = installedVersion == null
                ? new object[0]
                : new object[] { new { BundleIdentifier = "Contoso.Notes", Version = installedVersion, IsInstalled = true, ApplicationUuid = AppUuid } };
            return new DeviceStateEntity
            {
                Uuid = Guid.NewGuid(),
                TenantUuid = Guid.NewGuid(),
                EnrollmentUserUuid = Guid.NewGuid(),
                OrganizationGroupUuid = Guid.NewGuid(),
                Type = "WIN_RT",
                Segments = new SafeNameValueMap<DeviceSegmentEntity>
                {
                    ["application"] = new DeviceSegmentEntity { Attributes = new SafeNameValueMap<object> { ["apps"] = installed } },
                    ["default_attribute"] = new DeviceSegmentEntity { Attributes = new SafeNameValueMap<object> { ["is_managed"] = true } },
                    ["system_information"] = new DeviceSegmentEntity { Attributes = new SafeNameValueMap<object>() },
                },
            };
        }
    }
}
