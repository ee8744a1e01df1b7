using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Unified.Handlers;
using Core.Model;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace VELVEREN.Win32.Unified.Helper
{
    public interface IUnifiedHelper
    {
        IUnifiedHandler Handler { get; }

        Task<bool> GetAgentInitializedAsync();

        Task SetStagingEnabledAsync(bool isStagingEnabled);

        Task<EnrollmentStagingMode> GetStagingModeAsync();

        Task SetStagingModeAsync(EnrollmentStagingMode stagingMode);

        Task<bool> IsEnrollmentUserIdentifiedAsync();

        Task SetIsEnrollmentUserIdentifiedAsync(bool isEnrollmentUserIdentified);

        Task<bool> IsEnrollmentThroughAgentAsync();

        Task<string> GetStagingUserSidAsync();

        Task SetStagingUserSidAsync(string stagingUserSid);

        Task<string> GetDeviceUdidAsync();

        Task<string> GetDeviceUuidAsync();

        Task<string> SendAcknowledgementAsync(ProcessCommandEntity commandEntity, bool success);

        Task<bool> CheckServerConnectivityAsync();

        Task<bool> InitiateHmacAutoRecoveryAsync(int delayToRecoverHmacInSeconds = 300);

        void HandleShortcuts();

        Task<bool> SaveAgentSettingsAsync(AgentSettingModel agentSettingModel);

        Task<IEnumerable<ManagedAppDetails>> GetManagedAppCatalogAsync();

        Task<List<string>> GetManagedAppIdsAsync();
    }
}
