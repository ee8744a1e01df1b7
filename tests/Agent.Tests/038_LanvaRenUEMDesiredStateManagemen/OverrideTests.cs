using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Entity.ActionsStatus;
using LanvaRen.UEM.DesiredStateManagement.Entity.Overrides;
using LanvaRen.UEM.DesiredStateManagement.Mapper;
using LanvaRen.UEM.DesiredStateManagement.Services.Overrides;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Agent.Tests.DesiredStateManagement
{
    public class OverrideTests
    {
        [Fact]
        public async Task ValidOverridesAreStoredAndInvalidOnesReported()
        {
            var host = new DsmTestHost();
            var device = DesiredStateDriftTests.Device(installedVersion: null);
            var valid = Override(device, ResourceType.APPS, version: null);
            var withoutVersion = Override(device, ResourceType.PROFILES, version: null);

            var response = await host.Build().GetRequiredService<IOverrideProcessor>()
                .ProcessOverridesAsync(new OverrideRequest { DeviceState = device, Overrides = new[] { valid, withoutVersion } }, 0, CancellationToken.None);

            var fault = Assert.Single(response.Faults);
            Assert.Same(withoutVersion, fault.RequestItem);
            var stored = Assert.Single((IEnumerable<Override>)host.Overrides.Calls.Single(c => c.Method == "SaveAsync").Args[0]);
            Assert.Equal(valid.ResourceUuid, stored.ResourceUuid);
        }

        [Fact]
        public async Task AnOverrideTheDeviceAlreadyHasIsUpdatedNotAddedAgain()
        {
            var host = new DsmTestHost();
            var device = DesiredStateDriftTests.Device(installedVersion: null);
            var existing = Override(device, ResourceType.APPS, version: null);
            var stored = new[] { existing }.ToOverrides();
            host.Overrides.Handlers["LoadAllOverrideAsync"] = host.Overrides.Handlers["LoadAllAsync"] = _ => Task.FromResult(stored);
            var resubmitted = Override(device, ResourceType.APPS, null, existing.ResourceUuid);
            resubmitted.ActionType = "REMOVE";

            await host.Build().GetRequiredService<IOverrideProcessor>()
                .ProcessOverridesAsync(new OverrideRequest { DeviceState = device, Overrides = new[] { resubmitted } }, 0, CancellationToken.None);

            Assert.DoesNotContain(host.Overrides.Calls, c => c.Method == "SaveAsync");
            var updated = Assert.Single((IEnumerable<Override>)host.Overrides.Calls.Single(c => c.Method == "UpdateAsync").Args[0]);
            Assert.Equal("REMOVE", updated.ActionType);
        }

        [Fact]
        public async Task AFinishedActionPurgesOnlyTheOneTimeOverrideOfItsOwnResource()
        {
            var host = new DsmTestHost();
            var device = DesiredStateDriftTests.Device(installedVersion: null);
            var installA = Override(device, ResourceType.APPS, "1.0");
            var installB = Override(device, ResourceType.APPS, "1.0");
            installA.OverrideType = installB.OverrideType = OverrideType.ONE_TIME;
            var stored = new[] { installA, installB }.ToOverrides();
            host.Overrides.Handlers["LoadAllAsync"] = _ => Task.FromResult(stored);
            var sources = Newtonsoft.Json.JsonConvert.SerializeObject(new[] { new Source { Type = "Admin" } });
            ActionStatusUpdateResult Finished(OverrideModel o, string actionType) => new ActionStatusUpdateResult
            {
                UserUuid = o.UserUuid, DeviceUuid = o.DeviceUuid, ResourceUuid = o.ResourceUuid, ResourceType = o.ResourceType,
                ActionType = actionType, NewStatus = ActionStatus.PROCESSED, Sources = sources, Version = o.Version,
            };

            await host.Build().GetRequiredService<IOverrideService>().PurgeStaleOneTimeOverridesForTerminalActionsAsync(
                device.TenantUuid, new[] { Finished(installA, "INSTALL"), Finished(installB, "REMOVE") }, CancellationToken.None);

            var deleted = Assert.Single((IEnumerable<Override>)host.Overrides.Calls.Single(c => c.Method == "DeleteAsync").Args[0]);
            Assert.Equal(installA.ResourceUuid, deleted.ResourceUuid);
        }

        private static OverrideModel Override(LanvaRen.UEM.DesiredStateManagement.Entity.DeviceState.DeviceStateEntity device, ResourceType type, string version, Guid? resourceUuid = null) => new OverrideModel
        {
            DeviceUuid = device.Uuid,
            UserUuid = device.EnrollmentUserUuid,
            TenantUuid = device.TenantUuid,
            ResourceUuid = resourceUuid ?? Guid.NewGuid(),
            ResourceType = type,
            ActionType = "INSTALL",
            Target = "DEVICE",
            Version = version,
            OverrideType = OverrideType.PERMANENT,
            Source = new Source { Type = "Admin" },
            MetaData = new Dictionary<string, string>(),
        };
    }
}
