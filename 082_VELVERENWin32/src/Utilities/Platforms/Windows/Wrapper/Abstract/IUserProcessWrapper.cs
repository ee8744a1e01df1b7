/*
 * Launches command lines as a user from a working directory and app name, each returning success
 * plus an output buffer. There is a hidden variant and a generic one whose hidden flag defaults to
 * false, plus a logged-in user name getter.
 */
using System.Text;

namespace VELVEREN.Win32.Utilities.Platforms.Windows.Wrapper.Abstract
{
    public interface IUserProcessWrapper
    {
        bool CreateProcessAsUser(string commandLine, string workingDirectory, string userAppName, out StringBuilder output);
        
        #region TS User Process
        string GetLoggedInUserName();

        bool CreateHiddenProcessAsUser(string commandLine, string workingDirectory, string userAppName, out StringBuilder output);

        bool CreateProcessAsUserGeneric(string commandLine, string workingDirectory, string userAppName, out StringBuilder output, bool hidden = false);
        
        #endregion
    }
}
