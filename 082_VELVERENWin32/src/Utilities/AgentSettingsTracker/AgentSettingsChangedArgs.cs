/*
 * Describes one setting change: its key, the old and new values, and whether it was added, removed
 * or updated; the delta code supplies an empty string for the side that does not exist.
 */
namespace VELVEREN.Win32.Utilities.AgentSettingsTracker;

public class AgentSettingsChangedArgs
{
    public enum AgentSettingsAction { Add, Remove, Update }

    public AgentSettingsChangedArgs(string key, string oldValue, string newValue, AgentSettingsAction settingsAction)
    {
        SettingsKey = key;
        OldValue = oldValue;
        NewValue = newValue;
        ChangeAction = settingsAction;
    }

    public string SettingsKey { get; private set; }

    public string OldValue { get; private set; }

    public string NewValue { get; private set; }

    public AgentSettingsAction ChangeAction { get; private set; }
}
