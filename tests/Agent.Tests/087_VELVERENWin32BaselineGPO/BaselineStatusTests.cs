using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Agent.Tests.DesiredStateManagement;
using Core.Model;
using Core.Provider;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using VELVEREN.Win32.BaselineGPO;
using VELVEREN.Win32.BaselineGPO.CommandExecutor.Interface;
using VELVEREN.Win32.BaselineGPO.DI;
using VELVEREN.Win32.BaselineGPO.Helper;
using VELVEREN.Win32.BaselineGPO.Interface;
using VELVEREN.Win32.BaselineGPO.Model;
using VELVEREN.Win32.BaselineGPO.Model.Compliance;
using VELVEREN.Win32.BaselineGPO.Model.Sample.V2;
using VELVEREN.Win32.BaselineGPO.PolicyCompliance.Extensions;
using VELVEREN.Win32.BaselineGPO.Utilities.Uem;
using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.Utilities.HashValidator;
using VELVEREN.Win32.Utilities.Wrapper.Abstract;
using Xunit;

namespace Agent.Tests.BaselineGpo
{
    public class BaselineStatusTests
    {
        private readonly StatusStore store = new StatusStore();

        private IBaselineStatusService Service()
        {
            var services = new ServiceCollection().AddLogging();
            services.AddSingleton<IBaselineStatusProvider>(store);
            services.AddBaselineGPOServiceCollectionExtensions();
            return services.BuildServiceProvider().GetRequiredService<IBaselineStatusService>();
        }

        private static PayloadResult Payload(bool machine, bool user, int version = 1) => new PayloadResult
        {
            BaselineUuid = Guid.NewGuid(), Name = "b", Version = version, HasMachinePolicies = machine, HasUserPolicies = user,
            Id = new IdValue { Value = 7 }, BaselineTemplateType = BaselineTemplateType.LGPOCUSTOM
        };

        [Fact]
        public async Task AppliedBaselineIsStoredWithItsSessionStatus()
        {
            var service = Service();
            var payload = Payload(machine: true, user: false);

            var status = await service.SaveSuccessStatusAsync(payload, null, new BaselineConfiguration(isActiveUserSession: false));

            Assert.Equal(Status.InstalledInMachineSession, status);
            var saved = await store.GetBaselineStatusAsync(payload.BaselineUuid.ToString());
            Assert.Equal(status, saved.Status);
            Assert.False(saved.InstalledInUserSession);
            Assert.Equal(0, saved.UserSessionInstalledVersion);
            // An applied baseline is one that a reapply without a user keeps.
            var relevant = await service.GetRelevantBaselineStatusesAsync(new BaselineConfiguration(reapply: true));
            Assert.Single(relevant);
        }

        [Fact]
        public async Task NoUserFeatureGivesUserSessionStatusAndReapplyKeepsTheStoredOne()
        {
            var service = Service();
            var payload = Payload(machine: false, user: true);
            var userSession = new BaselineConfiguration(isActiveUserSession: true, isBaselineNoUserFeatureEnabled: true);

            Assert.Equal(Status.InstalledInUserSession, await service.SaveSuccessStatusAsync(payload, null, userSession));

            var stored = await store.GetBaselineStatusAsync(payload.BaselineUuid.ToString());
            stored.Status = Status.Pending_Reboot;
            var reapply = new BaselineConfiguration(reapply: true, isBaselineNoUserFeatureEnabled: true);
            Assert.Equal(Status.Pending_Reboot, await service.SaveSuccessStatusAsync(payload, stored, reapply));
        }

        [Fact]
        public async Task SuccessClearsAnEarlierPrerequisiteFailure()
        {
            var service = Service();
            var payload = Payload(machine: false, user: true);
            await service.SavePrerequisiteFailuresAsync(new List<PayloadResult> { payload },
                new Dictionary<Guid, PrerequisiteFailureModel> { [payload.BaselineUuid] = new PrerequisiteFailureModel() }, false, false);
            var failed = await store.GetBaselineStatusAsync(payload.BaselineUuid.ToString());
            Assert.Equal(Status.NotStarted, failed.Status);
            Assert.True(failed.HasPrerequisiteFailures);

            await service.SaveSuccessStatusAsync(payload, failed, new BaselineConfiguration());

            var saved = await store.GetBaselineStatusAsync(payload.BaselineUuid.ToString());
            Assert.Equal(Status.CONFIRMED_INSTALL, saved.Status);
            Assert.False(saved.HasPrerequisiteFailures);
        }

        [Fact]
        public async Task UserSessionRunReappliesAMachineOnlyBaselineInstalledWithoutAUser()
        {
            var applied = new HashSet<Status> { Status.InstalledInMachineSession };
            await store.SaveBaselineStatusAsync(new BaselineStatusModel { BaselineId = Guid.NewGuid(), BaselineVersion = 1, Status = Status.InstalledInMachineSession,
                HasUserPolicies = false, InstalledInUserSession = false, UserSessionInstalledVersion = 0, HashType = HashAlgorithm.SHA256, BaselineHash = "h" });
            var (helper, baselineHelper, lgpo) = (new Fake<IHelper>(), new Fake<IBaselineHelper>(), new Fake<ILgpoCommandExecutor>());
            helper.Handlers["get_AgentBinaryPath"] = _ => "agent";
            baselineHelper.Handlers["GetAppliedStatuses"] = baselineHelper.Handlers["GetAppliedAndFailedStatuses"] = _ => applied;
            baselineHelper.Handlers["ContainsMetadataFile"] = lgpo.Handlers["IsLgpoRequired"] = lgpo.Handlers["IsLgpoRequiredForRequest"] = _ => false;

            var request = await new BaselinePayloadHelper(NullLogger<BaselinePayloadHelper>.Instance, helper.Object, baselineHelper.Object, Service(), null, null,
                new Fake<IFileSystemWrapper>().Object, new Fake<IHashValidator>().Object, lgpo.Object, null, null, null)
                .GetBaselineRequestForExistingBaselinesAsync(new BaselineConfiguration(onlyApplyUserSession: true, isBaselineNoUserFeatureEnabled: true));

            Assert.Single(request.Baselines);
        }

        [Fact]
        public async Task TwoMachineUemFilesWithoutOtherFilesAreListedAsTheOneMergedFile()
        {
            var applied = new HashSet<Status> { Status.CONFIRMED_INSTALL };
            await store.SaveBaselineStatusAsync(new BaselineStatusModel { BaselineId = Guid.NewGuid(), BaselineVersion = 1, Status = Status.CONFIRMED_INSTALL, HashType = HashAlgorithm.SHA256, BaselineHash = "h" });
            var (helper, baselineHelper, lgpo, files) = (new Fake<IHelper>(), new Fake<IBaselineHelper>(), new Fake<ILgpoCommandExecutor>(), new Fake<IFileSystemWrapper>());
            helper.Handlers["get_AgentBinaryPath"] = _ => "agent";
            baselineHelper.Handlers["GetAppliedStatuses"] = baselineHelper.Handlers["GetAppliedAndFailedStatuses"] = _ => applied;
            lgpo.Handlers["IsLgpoRequired"] = lgpo.Handlers["IsLgpoRequiredForRequest"] = _ => false;
            var compression = new Compression();
            var uemFile = "<userEnvironmentSettings><setting type=\"Gpo\" p=\"" + compression.Compress("<setting><Settings><s/></Settings></setting>") + "\"/></userEnvironmentSettings>";
            files.Handlers["ReadAllText"] = args => ((string)args[0]).EndsWith("Metadata.json")
                ? "[{\"name\":\"a.xml\",\"type\":\"UEM\",\"hasMachinePolicies\":true},{\"name\":\"b.xml\",\"type\":\"UEM\",\"hasMachinePolicies\":true}]"
                : uemFile;

            var request = await new BaselinePayloadHelper(NullLogger<BaselinePayloadHelper>.Instance, helper.Object, baselineHelper.Object, Service(), compression, null,
                files.Object, new Fake<IHashValidator>().Object, lgpo.Object, null, null, null)
                .GetBaselineRequestForExistingBaselinesAsync(new BaselineConfiguration());

            // b.xml's settings are merged into a.xml, so b.xml is not applied a second time.
            Assert.Equal("a.xml", Assert.Single(Assert.Single(request.Baselines).MetadataCollection).Name);
        }

        [Fact]
        public async Task FailedBaselineIsReportedInTheV2Sample()
        {
            var id = Guid.NewGuid();
            await store.SaveBaselineStatusAsync(new BaselineStatusModel { BaselineId = id, BaselineVersion = 3, Status = Status.FAILED_INSTALL, ErrorCode = 1003, ErrorMessage = "lgpo", InstalledInUserSession = false });
            await store.SaveBaselineStatusAsync(new BaselineStatusModel { BaselineId = Guid.NewGuid(), Status = Status.CONFIRMED_REMOVAL });
            var client = new SampleClient(null, null, null, null, null, null, null, store, null, null, NullLogger<SampleClient>.Instance);

            var sample = await client.GetBaselineSampleV2Async(true);

            var reported = Assert.Single(sample.Baselines);
            Assert.Equal(id, reported.Uuid);
            Assert.Equal(3, reported.Version);
            Assert.Equal(BaselineStatusV2.FailedInstall, reported.Installation.Status);
            Assert.Equal(1003, reported.Installation.ErrorCode);
            Assert.False(reported.Installation.ActiveUserSession);
        }

        [Fact]
        public async Task ServerPayloadWithoutIdStillRefreshesTheStoredHash()
        {
            var payload = Payload(machine: true, user: false);
            payload.Id = null;
            payload.BlobHash = "new";
            var stored = new BaselineStatusModel { BaselineId = payload.BaselineUuid, BaselineVersion = payload.Version, Id = 7, BaselineHash = "old", Status = Status.CONFIRMED_INSTALL };
            await store.SaveBaselineStatusAsync(stored);

            await Service().UpdateBaselineHashAndIdAsync(new List<BaselineStatusModel> { stored }, new List<PayloadResult> { payload });

            var saved = await store.GetBaselineStatusAsync(payload.BaselineUuid.ToString());
            Assert.Equal("new", saved.BaselineHash);
            Assert.Equal(7, saved.Id);
        }

        [Fact]
        public void MergedComplianceReportHoldsEachPolicyOnceWithTheLaterFilesValue()
        {
            var (a, b, c) = (Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid());
            LocalGroupAuditPolicy Audit(Guid guid, string value) => new LocalGroupAuditPolicy { AuditSettings = new List<AuditSetting> { new AuditSetting { SubCategoryGuid = guid, BaselineValue = value } } };
            var audit = new List<LocalGroupAuditPolicy> { Audit(a, "1"), Audit(b, "1") };

            audit.MergeAuditPolicies(new List<LocalGroupAuditPolicy> { Audit(b, "2"), Audit(c, "2") });

            Assert.Equal(new[] { (a, "1"), (b, "2"), (c, "2") }, audit.Select(p => (p.AuditSettings[0].SubCategoryGuid, p.AuditSettings[0].BaselineValue)));

            var later = new SecurityPolicySection { Name = "Event Audit" };
            var sections = new List<SecurityPolicySection> { new SecurityPolicySection { Name = "System Access" }, new SecurityPolicySection { Name = "Event Audit" } };

            sections.MergeSecurityPolicies(new List<SecurityPolicySection> { later, new SecurityPolicySection { Name = "Privilege Rights" } });

            Assert.Equal(new[] { "System Access", "Event Audit", "Privilege Rights" }, sections.Select(section => section.Name));
            Assert.Same(later, sections[1]);
        }

        private sealed class StatusStore : IBaselineStatusProvider
        {
            private readonly Dictionary<Guid, BaselineStatusModel> items = new Dictionary<Guid, BaselineStatusModel>();

            public Task<bool> SaveBaselineStatusAsync(BaselineStatusModel baselineStatus) { items[baselineStatus.BaselineId] = baselineStatus; return Task.FromResult(true); }

            public Task<bool> SaveBaselineStatusAsync(List<BaselineStatusModel> baselineStatuses) { baselineStatuses.ForEach(b => items[b.BaselineId] = b); return Task.FromResult(true); }

            public Task<bool> DeleteBaselineStatusAsync(string baselineId) => Task.FromResult(items.Remove(Guid.Parse(baselineId)));

            public Task<bool> DeleteBaselineStatusesAsync(IList<string> baselineIds) => Task.FromResult(baselineIds.All(i => items.Remove(Guid.Parse(i))));

            public Task<List<BaselineStatusModel>> GetBaselineStatusesAsync() => Task.FromResult(items.Values.ToList());

            public Task<List<BaselineStatusModel>> GetNonRemovedBaselineStatusesAsync() => Task.FromResult(items.Values.Where(b => b.Status != Status.CONFIRMED_REMOVAL).ToList());

            public Task<BaselineStatusModel> GetBaselineStatusAsync(string baselineId) => Task.FromResult(items.TryGetValue(Guid.Parse(baselineId), out var b) ? b : null);
        }
    }
}
