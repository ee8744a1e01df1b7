/*
 * Declares reducing update entries grouped by their source into a single sanitized sequence of
 * entries.
 */
using LanvaRen.UEM.DeviceSampling.Models.V2;

using VELVEREN.Win32.Agent.Entity.WindowsUpdates.Enum;

using System.Collections.Generic;

namespace VELVEREN.Win32.AgentHandler.WindowsUpdates
{
    public interface IWindowsUpdateSampleSanitizer
    {
        IEnumerable<SystemUpdateEntry> SanitizeData(IDictionary<WindowsUpdateSource, IList<SystemUpdateEntry>> systemSampleDictionary);
    }
}
