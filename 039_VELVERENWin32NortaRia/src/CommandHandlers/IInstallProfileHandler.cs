/*
 * Contract for a command handler that also installs profiles. Besides the inherited
 * ProcessCommandAsync for queued commands, it can process a single ProfilePayloadEntity directly
 * and return an ExecutionResult.
 */
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;
using VELVEREN.Win32.Agent.Entity.Profiles;
using Microsoft.Extensions.Logging;
using VELVEREN.Win32.NortaRia.Profiles.Handlers;
using System.Threading.Tasks;
using EvviNo.Hub.Device.Management;
using EvviNo.Hub.Win32Agent.Common.Util;
using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.NortaRia.ProfileEntity.WinRT;
using Newtonsoft.Json;

namespace VELVEREN.Win32.NortaRia.CommandHandlers
{
    public interface IInstallProfileHandler : ICommandHandler
    {
        Task<ExecutionResult> ProcessProfilePayloadAsync(ProfilePayloadEntity profilePayload);
    }
}
