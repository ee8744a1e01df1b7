/*
 * Handles a check-in command by sending a fixed sequence of refresh requests. The sequence is a
 * default-type sample send, three system-process IPC requests (reassignment, launcher check-in,
 * manifest sync), an app-inventory sample through the V2 sender and a forced device-management
 * check-in. Each step is awaited before the next one starts. Only the first sample send decides
 * success; the later steps affect the outcome only in that an exception from any of them makes the
 * command fail.
 */
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Agent.Entity.Ipc;
using VELVEREN.Win32.Agent.Entity.ProvisionJob;
using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;
using VELVEREN.Win32.AgentHandler.Interrogator.Sender;
using VELVEREN.Win32.Unified.Handlers;
using VELVEREN.Win32.Utilities;
using Microsoft.Extensions.Logging;
using System;
using System.Threading.Tasks;

namespace VELVEREN.Win32.NortaRia.CommandHandlers
{
    public class AgentCheckInCommandHandler : ICommandHandler
    {
        private readonly IIpcHelper ipcHelper;
        private readonly IUnifiedHandler unifiedHandler;
        private readonly ISampleSender sampleSender;
        private readonly ILogger<AgentCheckInCommandHandler> logger;
        private readonly ISampleSenderV2 sampleSenderV2;

        public AgentCheckInCommandHandler(IIpcHelper ipcHelper, IUnifiedHandler unifiedHandler, ISampleSender sampleSender, ISampleSenderV2 sampleSenderV2, ILogger<AgentCheckInCommandHandler> logger)
        {
            this.ipcHelper = ipcHelper;
            this.unifiedHandler = unifiedHandler;
            this.sampleSender = sampleSender;
            this.sampleSenderV2 = sampleSenderV2;
            this.logger = logger;
        }

        public async Task<ExecutionResult> ProcessCommandAsync(ProcessCommandEntity commandDetails)
        {
            try
            {
                // The boolean from the default-type send is kept but checked only after every
                // later step has run, so a false here still lets the remaining requests go out.
                var result = await sampleSender.SendSampleAsync(unifiedHandler.GetDefaultSampleType()).ConfigureAwait(false);
                await ipcHelper.DelegateToSystemProcessIpcAsync(new IpcEntity
                {
                    IpcTypes = IpcTypes.RemoteOperations,
                    RequestObject = "TriggerReassignment"
                }).ConfigureAwait(false);
                await ipcHelper.DelegateToSystemProcessIpcAsync(new IpcEntity
                {
                    IpcTypes = IpcTypes.CbLauncherCheckIn
                }).ConfigureAwait(false);

                /* Manifest Sync */
                await ipcHelper.DelegateToSystemProcessIpcAsync(new IpcEntity
                {
                    IpcTypes = IpcTypes.TriggerManifestSync
                }).ConfigureAwait(false);

                await sampleSenderV2.SendSampleAsync(SampleType.AppInventory).ConfigureAwait(false);
                await unifiedHandler.ForceDmCheckInAsync().ConfigureAwait(false);
                // Reached only when no step threw; if the first send returned false, control falls
                // through to the FAILED result below, the same as after an exception.
                if (result)
                {
                    return new ExecutionResult
                    {
                        ExecutionStatus = ExecutionStatus.SUCCEEDED
                    };
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed, and any steps after the one that threw
                // are skipped.
                logger.LogError(ex, "Exception");
            }
            return new ExecutionResult
            {
                ExecutionStatus = ExecutionStatus.FAILED
            };
        }
    }
}
