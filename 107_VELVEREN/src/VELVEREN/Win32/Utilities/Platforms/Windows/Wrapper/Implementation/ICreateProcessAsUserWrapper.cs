/*
 * Declares two ways to launch a named child program with a working directory and arguments; only
 * the command-prompt form takes a visibility flag.
 */
namespace VELVEREN.Win32.Utilities.Platforms.Windows.Wrapper.Implementation
{
    public interface ICreateProcessAsUserWrapper
    {
        bool ExecuteCommand(string childProcName, string workingDirectry, string arguments);

        bool ExecuteFromCmdPrompt(string childProcName, string workingDirectry, string arguments, bool visible);
    }
}
