/*
 * Declares one Windows update source, identified by its source value, that returns all of its
 * update entries asynchronously.
 */
using LanvaRen.UEM.DeviceSampling.Models.V2;

using VELVEREN.Win32.Agent.Entity.WindowsUpdates.Enum;

using System.Collections.Generic;
using System.Threading.Tasks;

namespace VELVEREN.Win32.AgentHandler.WindowsUpdates.DataSources
{
    public interface IWindowsUpdateSource
    {
        WindowsUpdateSource UpdateSource { get; }

        Task<IList<SystemUpdateEntry>> GetAllWindowsUpdatesAsync();
    }
}
