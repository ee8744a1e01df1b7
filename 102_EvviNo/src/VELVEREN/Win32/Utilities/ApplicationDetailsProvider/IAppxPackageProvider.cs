using System.Collections.Generic;
using VELVEREN.Win32.Agent.Entity.ApplicationDetails;
using EvviNo.Hub.Win32Agent.Common.FuncResult;

namespace VELVEREN.Win32.Utilities.ApplicationDetailsProvider
{
    public interface IAppxPackageProvider
    {
        /// <summary>
        /// This method returns the list of appx apps installed for the user.
        /// </summary>
        /// <returns>Returns the list of installed appx apps</returns>
        Result<IEnumerable<Application>> GetAppxPackages(string userSid);

        /// <summary>
        /// This method gets the extended version of the apps/appx by including the package family name
        /// </summary>
        Result<IEnumerable<Application>> GetAppxPackagesExtended(string userSid);
    }
}
