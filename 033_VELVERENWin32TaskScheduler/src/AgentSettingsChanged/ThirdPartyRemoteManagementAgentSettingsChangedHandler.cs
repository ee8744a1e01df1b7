/*
 * Re-runs third-party remote management registration when the environment name setting or the host
 * name setting was added or changed in value. HandleAsync takes the first change entry for each of
 * the two keys and asks IsRegistrationRequired about each; a single registration call covers both.
 */
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.AgentSettingsTracker;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace VELVEREN.Win32.TaskScheduler.AgentSettingsChanged
{
    public class ThirdPartyRemoteManagementAgentSettingsChangedHandler : IAgentSettingsChangedHandler
    {
        private readonly IThirdPartyRemoteManagementRegistrationHandler thirdPartyRemoteManagementRegistrationHandler;
        public ThirdPartyRemoteManagementAgentSettingsChangedHandler(IThirdPartyRemoteManagementRegistrationHandler thirdPartyRemoteManagementRegistrationHandler)
        {
            this.thirdPartyRemoteManagementRegistrationHandler = thirdPartyRemoteManagementRegistrationHandler;
        }
        public async Task HandleAsync(IEnumerable<AgentSettingsChangedArgs> agentSettingsChangedArgs)
        {
            // Keys are matched case-sensitively, and entries with a null SettingsKey never match.
            var newTppmEnvironment = agentSettingsChangedArgs.FirstOrDefault(obj => obj.SettingsKey?.Equals("ThirdPartyRemoteManagementEnvironmentName") ?? false);
            var newTppmHost = agentSettingsChangedArgs.FirstOrDefault(obj => obj.SettingsKey?.Equals("ThirdPartyRemoteManagementHostName") ?? false);
            if (IsRegistrationRequired(newTppmEnvironment) || IsRegistrationRequired(newTppmHost))
            {
                // Runs with sync triggered and without cancellation, at most once per HandleAsync
                // call.
                await thirdPartyRemoteManagementRegistrationHandler.ProcessRegistrationAsync(triggerSync: true, CancellationToken.None).ConfigureAwait(false);
            }
        }
        /// <summary>
        /// A null entry gives false and Add gives true; Update gives true only when the values
        /// differ ignoring case, so "Prod" to "PROD" gives false and "Prod" to "Test" gives true;
        /// any other action gives false.
        /// </summary>
        private bool IsRegistrationRequired(AgentSettingsChangedArgs settingChangedArgs)
        {
            bool isRequired = false;

            if (settingChangedArgs != null)
            {
                switch (settingChangedArgs.ChangeAction)
                {
                    case AgentSettingsChangedArgs.AgentSettingsAction.Add:
                        isRequired = true;
                        break;
                    case AgentSettingsChangedArgs.AgentSettingsAction.Update:
                        if (string.Compare(settingChangedArgs.OldValue, settingChangedArgs.NewValue, StringComparison.OrdinalIgnoreCase) != 0)
                        {
                            isRequired = true;
                        }
                        break;
                    default:
                        break;
                }
            }
            return isRequired;
        }
    }
}
