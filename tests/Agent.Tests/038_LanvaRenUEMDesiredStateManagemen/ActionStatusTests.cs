using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Entity.Action;
using LanvaRen.UEM.DesiredStateManagement.Extensions;
using LanvaRen.UEM.DesiredStateManagement.Mapper;
using LanvaRen.UEM.DesiredStateManagement.Services.Actions;
using LanvaRen.UEM.DesiredStateManagement.Utilities;
using LanvaRen.UEM.Microsoft.DependencyInjection.Extensions;
using LanvaRen.UEM.SchemaRegistry.V1.Uem;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Agent.Tests.DesiredStateManagement
{
    public class ActionStatusTests
    {
        [Fact]
        public async Task ExecutedActionResultsAreWrittenToTheActionStore()
        {
            var host = new DsmTestHost();
            var provider = host.Build(services => services.AddTransient<IResourceAdapter, AppsAdapter>(nameof(ResourceType.APPS)));
            var install = Action("INSTALL");
            var remove = Action("REMOVE");

            await provider.GetRequiredService<IActionOrchestrator>().ExecuteAsync(
                new ResourcesResponse { MetaData = new Dictionary<string, string>() },
                new[] { install, remove },
                new List<DesiredResource>(),
                Guid.NewGuid(),
                Guid.NewGuid(),
                Guid.NewGuid(),
                CancellationToken.None);

            var stored = ((IEnumerable<ActionEntity>)host.Actions.Calls.Single(c => c.Method == "UpdateActionAsync").Args[0]).ToList();
            Assert.Equal(ActionStatus.PROCESSED, stored.Single(a => a.ActionUuid == install.ActionUuid).Status);
            Assert.Equal(ActionStatus.FAILED, stored.Single(a => a.ActionUuid == remove.ActionUuid).Status);
        }

        [Fact]
        public void ActionStatusesAndReasonsMapToTheSchemaValuesOfTheSameMeaning()
        {
            Assert.Equal(SupportedDeviceActionStatus.SUCCESS, ActionStatus.PROCESSED.ToSupportedDeviceActionStatusStatus());
            Assert.Equal(SupportedDeviceActionStatusReason.HUB_NOT_AVAILABLE, ActionStatusReason.HubNotAvailable.ToSupportedDeviceActionStatusReason());
            foreach (ActionStatusReason reason in Enum.GetValues(typeof(ActionStatusReason)))
            {
                reason.ToSupportedDeviceActionStatusReason();
            }

            Assert.Throws<ArgumentException>(() => ActionStatus.ACTION_REMOVED.ToSupportedDeviceActionStatusStatus());
        }

        [Fact]
        public async Task AnActionFromANewSourceIsStoredBesideTheResourcesOtherActions()
        {
            var host = new DsmTestHost();
            var device = DesiredStateDriftTests.Device(installedVersion: null);
            var resourceUuid = Guid.NewGuid();
            ActionModel Model(string type, string source) => new ActionModel
            {
                ActionUuid = Guid.NewGuid(),
                UserUuid = device.EnrollmentUserUuid,
                DeviceUuid = device.Uuid,
                TenantUuid = device.TenantUuid,
                ResourceUuid = resourceUuid,
                ResourceType = ResourceType.APPS,
                ActionType = type,
                Sources = new[] { new Source { Type = "Admin", SourceInfo = new SourceInfo { Identifier = source } } }.ToJson(),
            };
            var stored = new[] { Model("INSTALL", "a"), Model("INSTALL", "b"), Model("REMOVE", "c") }.ToActionEntities();
            host.Actions.Handlers["LoadAllAsync"] = _ => Task.FromResult(stored);
            var incoming = Model("INSTALL", "c");

            await host.Build().GetRequiredService<IActionService>().ProcessActionsAsync(
                new ActionRequest { DeviceState = device, Actions = new[] { incoming } }, 0, CancellationToken.None);

            var saved = Assert.Single((IEnumerable<ActionEntity>)host.Actions.Calls.Single(c => c.Method == "SaveAsync").Args[0]);
            Assert.Equal(incoming.ActionUuid, saved.ActionUuid);
        }

        private static ResourceAction Action(string action) => new ResourceAction(string.Empty)
        {
            ActionUuid = Guid.NewGuid(),
            ResourceUuid = Guid.NewGuid(),
            Type = ResourceType.APPS,
            Action = action,
        };

        /// <summary>Installs succeed, removals fail.</summary>
        private sealed class AppsAdapter : IResourceAdapter
        {
            public Task<IReadOnlyCollection<ResourceActionResult>> ExecuteAsync(IReadOnlyCollection<ResourceAction> resourceActions, Guid deviceUuid, Guid userUuid, Dictionary<string, string> resourceMetadata)
            {
                IReadOnlyCollection<ResourceActionResult> results = resourceActions.Select(a => new ResourceActionResult
                {
                    ResourceAction = a,
                    IsSuccessful = a.Action == "INSTALL",
                    ActionStatus = a.Action == "INSTALL" ? ResourceActionStatus.SUCCESS : ResourceActionStatus.FAILED,
                }).ToList();
                return Task.FromResult(results);
            }
        }
    }
}
