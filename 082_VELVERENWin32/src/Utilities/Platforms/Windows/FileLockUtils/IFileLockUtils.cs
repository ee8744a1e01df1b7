/*
 * Lists the processes that hold a lock on the given path.
 */
using System.Collections.Generic;
using System.Diagnostics;

namespace VELVEREN.Win32.Utilities.Platforms.Windows.FileLockUtils
{
    public interface IFileLockUtils
    {
        List<Process> GetLockingProcesses(string path);
    }
}
