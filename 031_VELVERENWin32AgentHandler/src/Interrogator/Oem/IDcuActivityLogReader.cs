/*
 * Declares reading a list of OEM update records from a given install path.
 */
using System.Collections.Generic;

namespace VELVEREN.Win32.AgentHandler.Interrogator.Oem
{
    public interface IDcuActivityLogReader
    {
        IList<OemUpdateData> ReadActivityLog(string dcuInstalledPath);
    }
}
