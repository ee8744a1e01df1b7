/*
 * Pairs the settings list from before a change with the list after it; the two-argument
 * constructor copies both sequences into new lists and throws if either is null.
 */
using Core.Model;
using System.Collections.Generic;
using System.Linq;

namespace VELVEREN.Win32.Utilities.AgentSettingsTracker;

public class AgentSettingsSnapShot
{
    public AgentSettingsSnapShot()
    {
    }

    public AgentSettingsSnapShot(IEnumerable<AgentSettingModel> oldSettings, IEnumerable<AgentSettingModel> newSettings)
    {
        OldAgentSettings = oldSettings.ToList();
        NewAgentSettings = newSettings.ToList();
    }

    public List<AgentSettingModel> OldAgentSettings { get; set; }

    public List<AgentSettingModel> NewAgentSettings { get; set; }
}
