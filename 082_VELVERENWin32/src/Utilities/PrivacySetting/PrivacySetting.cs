using System.Threading.Tasks;
using Core.Business;
using VELVEREN.Win32.Agent.Entity;

namespace VELVEREN.Win32.Utilities.PrivacySetting
{
    /// <summary>
    /// Tells whether a privacy setting (kept in the agent settings under its key or sample type) is enabled.
    /// </summary>
    public class PrivacySetting : IPrivacySetting
    {
        private readonly IAgentSettingBusiness agentSettingBusiness;

        public PrivacySetting(IAgentSettingBusiness agentSettingBusiness)
        {
            this.agentSettingBusiness = agentSettingBusiness;
        }

        public async Task<bool> IsSettingEnabledAsync(string key)
        {
            var setting = await agentSettingBusiness.GetSettingsAsync(key).ConfigureAwait(false);
            return bool.TryParse(setting?.Value, out var enabled) && enabled;
        }

        public Task<bool> IsSettingEnabledAsync(SampleType sampleType) => IsSettingEnabledAsync(sampleType.ToString());
    }
}
