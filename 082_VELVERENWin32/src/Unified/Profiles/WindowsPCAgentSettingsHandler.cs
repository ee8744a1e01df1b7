/*
 * Declares an empty public class with no members or behavior.
 */
namespace VELVEREN.Win32.Unified.Profiles
{
    public class WindowsPCAgentSettingsHandler
    {
    }
}
