using Core.Model;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Core.Provider
{
    /// <summary>
    /// Interface that provides data access layer for agent settings
    /// </summary>
    public interface IAgentSettingsProvider
    {
        /// <summary>
        /// Deletes the agent setting 
        /// </summary>
        /// <param name="key">Agent setting key</param>
        /// <returns>Returns true if the agent setting is deleted, false otherwise </returns>
        Task<bool> DeleteAgentSettingAsync(string key);

        /// <summary>
        /// Deletes the agent settings
        /// </summary>
        /// <param name="settingkeys">Setting keys to delete</param>
        Task<bool> DeleteAgentSettingsAsync(IList<string> settingkeys);

        /// <summary>
        /// Gets all the agent settings
        /// </summary>
        /// <returns>Returns agent settings</returns>
        Task<AgentSettingModel[]> GetAllSettingsAsync();

        /// <summary>
        /// Gets the setting for the specified key
        /// </summary>
        /// <param name="key">Agent setting key</param>
        /// <returns>Returns setting associated with the key</returns>
        Task<AgentSettingModel> GetSettingsAsync(string key);

        /// <summary>
        /// Gets the setting for the list of keys
        /// </summary>
        /// <param name="keys">Agent setting keys</param>
        /// <returns>Returns setting associated with the key</returns>
        Task<Dictionary<string, string>> GetSettingsAsync(string[] keys);

        /// <summary>
        /// Saves the agent setting
        /// </summary>
        /// <param name="agentSetting">Agent setting to save</param>
        /// <returns> true if the operation is success or false if the agent setting id exists or a failure occurs</returns>
        Task<bool> SaveAgentSettingAsync(AgentSettingModel agentSetting);

        /// <summary>
        /// Saves list of agent settings
        /// </summary>
        /// <param name="agentSettings">List of agent settings to save</param>
        Task<bool> SaveAgentSettingAsync(IList<AgentSettingModel> agentSettings);
    }
}
