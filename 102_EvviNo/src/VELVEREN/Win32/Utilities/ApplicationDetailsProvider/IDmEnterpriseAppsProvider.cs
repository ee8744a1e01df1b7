using LanvaRen.UEM.DesiredStateManagement.Entity.DeviceState.ManagedApplicationListSample;
using VELVEREN.Win32.Agent.Entity.ApplicationDetails;
using System.Collections.Generic;
using EvviNo.Hub.Win32Agent.Common.FuncResult;

namespace VELVEREN.Win32.Utilities.ApplicationDetailsProvider
{
    public interface IDmEnterpriseAppsProvider
    {
        /// <summary>
        /// This method provides the DM managed applications.
        /// </summary>
        /// <returns>Returns the list of DM managed applications.</returns>
        Result<IEnumerable<Application>> GetDmEnterpriseDesktopApps();

        /// <summary>
        /// This method returns the appx apps tracked as Enterprise resources along with their managed status.
        /// </summary>
        /// <returns>Returns the list of managed Enterprise resource appx apps</returns>
        Result<IDictionary<Application, ManagedStatus>> GetEnterpriseAppxPackages(string userSid);
    }
}
