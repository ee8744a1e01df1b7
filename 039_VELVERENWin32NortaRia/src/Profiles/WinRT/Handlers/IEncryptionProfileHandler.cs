/*
 * Contract for uninstalling an encryption profile by its profile group id and returning an
 * ExecutionResult.
 */
using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;
using VELVEREN.Win32.Utilities.GenericHelper;
using Microsoft.Extensions.Logging;
using System.Threading.Tasks;
using EvviNo.Hub.Win32Agent.Common.Util;

namespace VELVEREN.Win32.NortaRia.Profiles.WinRT.Handlers
{
    /// <summary>
    /// Contract for EncryptionProfile Handler
    /// </summary>
    public interface IEncryptionProfileHandler
    {
        Task<ExecutionResult> UnInstallProfileAsync(string profileGroupId);
    }
}
