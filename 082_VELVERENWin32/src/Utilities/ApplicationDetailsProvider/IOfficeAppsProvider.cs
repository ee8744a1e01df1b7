/*
 * Declares a synchronous lookup of Office applications that returns them wrapped in a Result type.
 */
namespace VELVEREN.Win32.Utilities.ApplicationDetailsProvider
{
    using VELVEREN.Win32.Agent.Entity.ApplicationDetails;
    using System.Collections.Generic;
    using EvviNo.Hub.Win32Agent.Common.FuncResult;

    public interface IOfficeAppsProvider
    {
        Result<IEnumerable<Application>> GetOfficeApps();
    }
}
