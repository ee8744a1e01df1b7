/*
 * Handles BitLocker suspend and resume commands from the device queue. ProcessCommandAsync first
 * requires that an encryption profile group exists and reads which volumes that profile covers. It
 * then either parses a reboot count from the payload and suspends, or resumes. A successful
 * suspend is followed by a forced device-management check-in. Every failure path, including any
 * exception, returns an ExecutionResult with Error status and a log message instead of
 * propagating.
 */
using VELVEREN.Win32.NortaRia.CommandHandlers.Parsers;
using VELVEREN.Win32.NortaRia.Profiles.Handlers;
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;
using VELVEREN.Win32.Utilities.Extensions;
using Core.Business;
using Microsoft.Extensions.Logging;
using System;
using System.Threading.Tasks;
using EvviNo.Hub.Win32Agent.Bitlocker.Business.Orchestrator;
using EvviNo.Hub.Win32Agent.Common.Util;

namespace VELVEREN.Win32.NortaRia.CommandHandlers
{
    public class BitlockerSuspendResumeHandler : ICommandHandler
    {
        private readonly IBitLockerOrchestrator bitLockerOrchestrator;
        private readonly IProfileGroupBusiness profileGroupBusiness;
        private readonly IProfileHelper profileHelper;
        private readonly VELVEREN.Win32.Unified.Handlers.IUnifiedHandler unifiedHandler;
        private readonly ILogger<BiosPasswordResetCommandHandler> logger;

        public BitlockerSuspendResumeHandler(IBitLockerOrchestrator bitLockerOrchestrator, IProfileGroupBusiness profileGroupBusiness, IProfileHelper profileHelper, VELVEREN.Win32.Unified.Handlers.IUnifiedHandler unifiedHandler, ILogger<BiosPasswordResetCommandHandler> logger)
        {
            Enforce.NotNull(bitLockerOrchestrator, nameof(bitLockerOrchestrator));
            Enforce.NotNull(profileGroupBusiness, nameof(profileGroupBusiness));
            Enforce.NotNull(profileHelper, nameof(profileHelper));
            Enforce.NotNull(unifiedHandler, nameof(unifiedHandler));
            this.bitLockerOrchestrator = bitLockerOrchestrator;
            this.profileGroupBusiness = profileGroupBusiness;
            this.profileHelper = profileHelper;
            this.unifiedHandler = unifiedHandler;
            this.logger = logger;
        }

        /// <summary>
        /// On suspend and resume the result comes straight from the orchestrator. It is built here
        /// with Error status for a missing profile, a bad payload or an exception.
        /// </summary>
        public async Task<ExecutionResult> ProcessCommandAsync(ProcessCommandEntity commandDetails)
        {
            try
            {
                logger.LogInformation("Processing {commandDetails} Command", commandDetails.CommandType);
                var encryptionProfileGroup = await profileGroupBusiness.SelectProfileGroupsByTypeAsync("com.lanvaren.winrt.encryption").ConfigureAwait(false);

                // Null and an empty array are treated alike: no encryption profile is installed,
                // so neither suspend nor resume is attempted.
                if (encryptionProfileGroup != null && encryptionProfileGroup.Length != 0)
                {
                    EncryptionType encryptionType = default; //Default value 0
                    // The setting is read under the same profile group key checked above, and its
                    // text must parse to an EncryptionType.
                    var encryptionTypeString = await profileHelper.GetProfileSettingByProfileGroupIdAsync("com.lanvaren.winrt.encryption", "EncryptedVolume").ConfigureAwait(false);
                    // When parsing fails, the default set above is overwritten with OSVOLUME, so
                    // an unreadable setting limits the operation to the OS drive.
                    if (!encryptionTypeString.TryParseEnum(out encryptionType))
                    {
                        logger.LogWarning("Unable to find Encryption type in database so considering OS drive only. EncryptionTypeString : {encryptionTypeString} ", encryptionTypeString);
                        encryptionType = EncryptionType.OSVOLUME;
                    }

                    // Only BITLOCKER_SUSPEND takes this branch; every other command type reaching
                    // this handler falls through to resume.
                    if (commandDetails.CommandType == DeviceQueueCommandType.BITLOCKER_SUSPEND)
                    {
                        // The reboot count comes from the command payload; if it can't be read,
                        // the suspend is refused before the orchestrator is called.
                        if (!new BitLockerSuspendResumeXmlParser().GetSettingRebootCount(commandDetails.CommandPayload, out var rebootCount))
                        {
                            var message = $"Invalid Suspend BitLocker command payload : {commandDetails.CommandPayload}";
                            logger.LogError("{Error}", message);
                            return new ExecutionResult() { ExecutionStatus = ExecutionStatus.Error, Logs = message };
                        }

                        var executionResult = await bitLockerOrchestrator.SuspendAsync(encryptionType, rebootCount).ConfigureAwait(false);

                        // The check-in runs only after a Success status, so a failed suspend is
                        // returned without it. An exception thrown by the check-in itself lands in
                        // the catch below.
                        if (executionResult.ExecutionStatus == ExecutionStatus.Success)
                        {
                            await unifiedHandler.ForceDmCheckInAsync().ConfigureAwait(false);
                        }

                        return executionResult;
                    }

                    return await bitLockerOrchestrator.ResumeAsync(encryptionType).ConfigureAwait(false);
                }
                else
                {
                    var message = $"Bitlocker Profile not installed, hence failing {commandDetails.CommandType} command";
                    logger.LogError("{Error}", message);
                    return new ExecutionResult() { ExecutionStatus = ExecutionStatus.Error, Logs = message };
                }
            }
            catch (Exception ex)
            {
                // The returned log carries only the command type, while the exception details go
                // to the logger.
                var message = $"Unable to process {commandDetails.CommandType} command";
                logger.LogError(ex, "{Error}", message);
                return new ExecutionResult() { ExecutionStatus = ExecutionStatus.Error, Logs = message };
            }
        }
    }
}
