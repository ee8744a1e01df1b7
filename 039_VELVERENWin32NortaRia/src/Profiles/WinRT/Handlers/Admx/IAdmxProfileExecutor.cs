/*
 * Contract for installing, reinstalling and uninstalling Admx profiles. Uninstalling all of them
 * reports overall success as a bool, and uninstalling one by profile group id returns an
 * ExecutionResult.
 */
using VELVEREN.Win32.Agent.Entity.Profiles;
using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;
using Core.Model;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using EvviNo.Hub.Storage.LiteDB;
using IDictionaryExtension = System.Collections.IDictionary;
using VELVEREN.Win32.NortaRia.Profiles.WinRT.Handlers.Admx;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Win32Agent.Common.Util;

namespace VELVEREN.Win32.NortaRia.Profiles.WinRT.Handlers.Admx
{
    public interface IAdmxProfileExecutor
    {
        /// <summary>
        /// Installs a batch of payloads and returns an ExecutionResult keyed by Guid for each
        /// entry.
        /// </summary>
        Task<Dictionary<Guid, ExecutionResult>> InstallAdmxProfilesAsync(IEnumerable<ProfilePayloadEntity> admxEntitiesPayloads);

        Task ReinstallAllAdmxProfilesAsync();

        Task<bool> UninstallAllAdmxProfilesAsync();

        Task<ExecutionResult> UninstallAdmxProfileAsync(string profileGroupId);
    }
}
