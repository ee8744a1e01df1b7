using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using EvviNo.Hub.DeviceManagementResources.Profiles;
using EvviNo.Hub.DeviceManagementResources.Profiles.Entities;
using Microsoft.Extensions.Logging.Abstractions;
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Agent.Entity.Profiles;
using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;
using VELVEREN.Win32.NortaRia.CommandHandlers;
using Xunit;

namespace Agent.Tests.DeviceManagementResources
{
    /// <summary>
    /// The batch install of profiles installs each setting on its own and reports one result per profile.
    /// </summary>
    public class ProfileHandlerTests
    {
        [Fact]
        public async Task AProfileWithAFailedSettingIsReportedFailed()
        {
            var installer = new SettingInstaller(ExecutionStatus.Failure, ExecutionStatus.Success);
            var handler = new ProfileHandler(null, null, null, null, installer, null, null, NullLogger<ProfileHandler>.Instance);
            var profile = new ProfilePayload
            {
                Uuid = Guid.NewGuid(),
                Context = "DEVICE",
                PayloadList = new List<Dictionary<string, string>>
                {
                    new Dictionary<string, string> { ["PayloadType"] = "com.lanvaren.winrt.passcode" },
                    new Dictionary<string, string> { ["PayloadType"] = "com.lanvaren.winrt.restrictions" },
                },
            };

            var results = await handler.InstallProfilesAsync(new[] { profile });

            Assert.Equal(ExecutionStatus.Failure, results[profile.Uuid].ExecutionStatus);
        }

        /// <summary>Answers each setting's install with the next of the given statuses.</summary>
        private sealed class SettingInstaller : IInstallProfileHandler
        {
            private readonly Queue<ExecutionStatus> statuses;

            public SettingInstaller(params ExecutionStatus[] statuses) => this.statuses = new Queue<ExecutionStatus>(statuses);

            public Task<ExecutionResult> ProcessProfilePayloadAsync(ProfilePayloadEntity profilePayload) =>
                Task.FromResult(new ExecutionResult { ExecutionStatus = statuses.Dequeue() });

            public Task<ExecutionResult> ProcessCommandAsync(ProcessCommandEntity commandDetails) => throw new NotSupportedException();
        }
    }
}
