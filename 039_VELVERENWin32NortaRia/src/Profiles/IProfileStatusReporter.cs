using VELVEREN.Win32.Agent.Entity.Profiles;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace VELVEREN.Win32.NortaRia.Profiles
{
    public interface IProfileStatusReporter
    {
        /// <summary>
        /// Send profile status
        /// </summary>
        /// <param name="profileStatuses">list of profiles status</param>
        /// <returns>asynchronous task</returns>
        Task SendProfileStatusAsync(List<ProfileStatusModel> profileStatuses);

        /// <summary>
        /// Sample to send selected set of profiles status using IProfileStatusReporter
        /// </summary>
        /// <returns></returns>
        Task SendSelectiveProfileStatusSampleAsync();

        /// <summary>
        /// Sample to send installed only profiles list using IProfileStatusReporter
        /// </summary>
        /// <returns></returns>
        Task SendFullListProfilesStatusSampleAsync();
    }
}
