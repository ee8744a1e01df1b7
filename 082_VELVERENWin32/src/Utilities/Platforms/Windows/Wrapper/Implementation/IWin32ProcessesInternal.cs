/*
 * Returns the processes currently holding the resource at the given path.
 */
using System.Collections.Generic;
using System.Diagnostics;

namespace VELVEREN.Win32.Utilities.Platforms.Windows.Wrapper.Implementation
{
    public interface IWin32ProcessesInternal
    {
        List<Process> GetProcessesHoldingResource(string path);
    }
}
