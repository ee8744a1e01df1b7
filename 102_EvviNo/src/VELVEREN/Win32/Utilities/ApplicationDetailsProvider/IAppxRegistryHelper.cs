/*
 * Lists AppX packages as Application entries in a Result; unlike IAppxPackageProvider, it takes no
 * user SID.
 */
using VELVEREN.Win32.Agent.Entity.ApplicationDetails;
using EvviNo.Hub.Win32Agent.Common.FuncResult;
using System.Collections.Generic;

namespace VELVEREN.Win32.Utilities.ApplicationDetailsProvider
{
    public interface IAppxRegistryHelper
    {
        Result<IEnumerable<Application>> GetAppxPackages();
    }
}
