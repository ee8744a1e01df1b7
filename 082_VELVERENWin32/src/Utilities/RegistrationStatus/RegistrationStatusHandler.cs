using System.Threading.Tasks;
using Core.Business;
using Core.Model;

namespace VELVEREN.Win32.Utilities.RegistrationStatus
{
    /// <summary>
    /// Reads and writes the agent's registration state in the agent settings.
    /// </summary>
    public class RegistrationStatusHandler : IHandleRegistrationStatus
    {
        private const string AgentInitializedKey = "InitializationStatus";
        private const string StagingUserKey = "IsStagingUser";

        private readonly IAgentSettingBusiness agentSettingBusiness;

        public RegistrationStatusHandler(IAgentSettingBusiness agentSettingBusiness)
        {
            this.agentSettingBusiness = agentSettingBusiness;
        }

        public Task<bool> IsAgentInitializedAsync() => GetFlagAsync(AgentInitializedKey);

        public Task SetAgentInitializedAsync(bool initialized)
            => agentSettingBusiness.SaveAgentSettingAsync(new AgentSettingModel { Key = AgentInitializedKey, Value = initialized.ToString() });

        public Task<bool> IsStagingUserAsync() => GetFlagAsync(StagingUserKey);

        private async Task<bool> GetFlagAsync(string key)
        {
            var setting = await agentSettingBusiness.GetSettingsAsync(key).ConfigureAwait(false);
            return bool.TryParse(setting?.Value, out var value) && value;
        }
    }
}
