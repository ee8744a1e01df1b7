using System;
using System.Threading;
using System.Threading.Tasks;
using Core.Model;
using Core.Provider;
using LanvaRen.UEM.DesiredStateManagement.Services.OverrideSync;

namespace EvviNo.Hub.Win32Agent.DSM.Override
{
    /// <summary>
    /// Keeps the last override sync checkpoint of a device and user in the agent settings.
    /// </summary>
    public class OverrideSyncLocalCheckpointStore : ILocalCheckpointStore
    {
        private readonly IAgentSettingsProvider agentSettingsProvider;

        public OverrideSyncLocalCheckpointStore(IAgentSettingsProvider agentSettingsProvider)
        {
            this.agentSettingsProvider = agentSettingsProvider;
        }

        public async Task<string> GetCheckpointAsync(Guid deviceUuid, Guid userUuid, CancellationToken cancellationToken)
            => (await this.agentSettingsProvider.GetSettingsAsync(Key(deviceUuid, userUuid)).ConfigureAwait(false))?.Value;

        public Task SaveCheckpointAsync(Guid deviceUuid, Guid userUuid, string checkpoint, CancellationToken cancellationToken)
            => this.agentSettingsProvider.SaveAgentSettingAsync(new AgentSettingModel { Key = Key(deviceUuid, userUuid), Value = checkpoint });

        private static string Key(Guid deviceUuid, Guid userUuid) => $"DSMOverrideSyncCheckpoint_{deviceUuid}_{userUuid}";
    }
}
