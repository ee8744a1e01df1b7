/*
 * Carries out the steps NortaRiaRunner delegates: finding other running copies of this
 * executable, deciding whether a run may proceed, looping over the command queue and sending an
 * unenroll request. OkToContinue is the shared gate used both at startup and after each queue
 * pass; it writes the exit code and may take the BreakMdmOnlySynchInProgress flag.
 * HandleCommandsAsync processes requests and hands baseline sync to the system process over IPC.
 * It then asks ShouldRecheck whether another run has requested another read of the queue.
 * ShouldRecheck holds the same global startup mutex the runner uses; if no request is found, it
 * clears the stored owner process id and the loop ends.
 */
namespace VELVEREN.Win32.NortaRia
{
    using VELVEREN.Win32.Agent.Entity;
    using VELVEREN.Win32.Agent.Entity.Ipc;
    using VELVEREN.Win32.NortaRia.CommandHandlers;
    using VELVEREN.Win32.Utilities;
    using VELVEREN.Win32.Utilities.FeatureHelper;
    using VELVEREN.Win32.Utilities.Flags;
    using VELVEREN.Win32.Utilities.Platforms.Windows.Wrapper.Abstract;
    using VELVEREN.Win32.Utilities.RegistryManager;
    using Microsoft.Extensions.Logging;
    using Microsoft.Extensions.DependencyInjection;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using Microsoft.Win32;
    using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;

    /// <summary>
    /// Implements the <see cref="AW.Win32.NortaRia.INortaRiaRunnerHelper" />
    /// </summary>
    /// <seealso cref="AW.Win32.NortaRia.INortaRiaRunnerHelper" />
    public class NortaRiaRunnerHelper : INortaRiaRunnerHelper
    {
        /// <summary>
        /// The process helper.
        /// </summary>
        private readonly IProcessHelper processHelper;

        /// <summary>
        /// The flag helper.
        /// </summary>
        private readonly IFlagHelper flagHelper;

        /// <summary>
        /// The registryManager.
        /// </summary>
        private readonly IRegistryManager registryManager;

        /// <summary>
        /// The feature helper.
        /// </summary>
        private readonly IFeatureHelper featureHelper;

        /// <summary>
        /// serviceProvider
        /// </summary>
        private readonly IServiceProvider serviceProvider;

        /// <summary>
        /// mutexWrapper.
        /// </summary>
        private readonly IMutexWrapper mutexWrapper;

        /// <summary>
        /// The logger.
        /// </summary>
        private readonly ILogger<NortaRiaRunnerHelper> logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="NortaRiaRunnerHelper"/> class.
        /// </summary>
        /// <param name="processHelper">The process helper.</param>
        /// <param name="flagHelper">The flag helper.</param>
        /// <param name="featureHelper">The feature helper.</param>
        /// <param name="serviceProvider">The service provider.</param>
        /// <param name="registryManager">The registryManager.</param>
        public NortaRiaRunnerHelper(IProcessHelper processHelper, IFlagHelper flagHelper, IFeatureHelper featureHelper, IServiceProvider serviceProvider, IRegistryManager registryManager, IMutexWrapper mutexWrapper, ILogger<NortaRiaRunnerHelper> logger)
        {
            this.processHelper = processHelper;
            this.flagHelper = flagHelper;
            this.featureHelper = featureHelper;
            this.mutexWrapper = mutexWrapper;
            this.serviceProvider = serviceProvider;
            this.registryManager = registryManager;
            this.logger = logger;
        }

        /// <summary>
        /// Handles the commands.
        /// </summary>
        /// <param name="singleInstance">if set to <c>true</c> [single instance].</param>
        /// <param name="synchCommand">sync command.</param>
        /// <param name="unenrollmentCommand">Unenroll command.</param>
        /// <returns>Returns a <see cref="Task"/>.</returns>
        public async Task<(int statusCode, bool breakMdmOnlySynchInProgressFlagSet)> HandleCommandsAsync(bool singleInstance, bool synchCommand, bool unenrollmentCommand)
        {
            INortaRiaRequestHandler requestHandler = this.serviceProvider.GetService<INortaRiaRequestHandler>();

            bool breakMdmOnlySynchInProgressFlagSet = false;
            int retVal = 0;

            while (true)
            {
                // The argument is true only for a sync run that is not the single instance. A
                // false return ends the loop at once, with no IPC delegation and no ShouldRecheck
                // call, so the stored owner id is left as it is.
                if (!await requestHandler.ProcessRequestAsync(!singleInstance && synchCommand).ConfigureAwait(false))
                {
                    this.logger.LogInformation("HMAC forbidden; exiting Command Processor without rechecking the queue.");
                    break;
                }

                // With singleInstance passed as true, this check fails only when the agent's
                // registry value is missing. In that case retVal is 0 and the loop ends before
                // delegating.
                if (!this.OkToContinue(true, synchCommand, unenrollmentCommand, ref breakMdmOnlySynchInProgressFlagSet, out retVal))
                {
                    break;
                }

                // OkToContinue wrote -1 for unenroll runs; resetting it means a completed pass
                // returns 0.
                retVal = 0;

                // IpcTypes values are combined with bitwise OR so that one IPC message carries all
                // three instructions.
                IpcEntity ipcEntity = new IpcEntity
                {
                    IpcTypes = IpcTypes.DelegateBaselineToSystemProcess
                        | IpcTypes.BaselineSyncRepeat
                        | IpcTypes.ContinueOnError
                };

                await this.serviceProvider.GetService<IIpcHelper>().DelegateToSystemProcessIpcAsync(ipcEntity).ConfigureAwait(false);

                this.logger.LogInformation("Done delegating baseline sync to TaskScheduler.");
                // Each pass consumes at most one recheck request; without one, ShouldRecheck
                // clears the owner id and the loop ends.
                if (!this.ShouldRecheck())
                {
                    break;
                }

                // Short pause of 250 ms before the queue is read again.
                await Task.Delay(250).ConfigureAwait(false);
            }

            // retVal is 0 after a full pass, or whatever OkToContinue wrote if it refused; if
            // ProcessRequestAsync fails on the first pass, it is still the initial 0.
            return (retVal, breakMdmOnlySynchInProgressFlagSet);
        }

        /// <summary>
        /// Ensures the single instance.
        /// </summary>
        /// <param name="kill">If set to <c>true</c> [kill].</param>
        /// <returns>Returns a <see cref="Task"/> that resolves to a <see cref="bool"/>.</returns>
        public async Task<bool> EnsureSingleInstanceAsync(bool kill)
        {
            Process currentProcess = this.processHelper.GetCurrentProcess();

            // The list includes this process, so a length of 1 means no other copy is running.
            Process[] processes = this.processHelper.GetProcessesByName(currentProcess.ProcessName, throwOnError: true);
            if (processes.Length == 1)
            {
                this.logger.LogInformation("Single process validated.");
                return true;
            }

            // In kill mode, copies started later than this one, or at the same time with a higher
            // process id, are closed, and copies started earlier are left running. For example, if
            // this run started 2 seconds before another copy, that copy is closed.
            if (kill)
            {
                this.logger.LogInformation("Killing other instances.");
                foreach (Process process in processes)
                {
                    if (process.Id == currentProcess.Id)
                    {
                        continue;
                    }

                    try
                    {
                        this.logger.LogInformation("processStartTime: {processStartTime}, currentStartTime: {currentStartTime}, processId: {processId}, currentProcessId: {currentProcessId}", process.StartTime, currentProcess.StartTime, process.Id, currentProcess.Id);
                        // Equal start times are decided by process id, so two copies started at
                        // the same moment never both try to close each other.
                        if (DateTime.Compare(process.StartTime, currentProcess.StartTime) > 0 ||
                            (DateTime.Compare(process.StartTime, currentProcess.StartTime) == 0 && process.Id > currentProcess.Id))
                        {
                            this.logger.LogInformation("Command Processing in progress. Stopping the process for Unenrollment. Process {processName} ProcessId {processId}", currentProcess.ProcessName, process.Id);
                            // Waits up to 5000 ms with fail passed as true; any exception is
                            // logged, so the remaining processes are still handled.
                            await this.processHelper.CloseAsync(process, waitCloseTimeout: 5000, killIfNeeded: true).ConfigureAwait(false);
                        }
                    }
                    catch (Exception ex)
                    {
                        this.logger.LogError(ex, "Ensure single instance. Process {processName} failed to exit previous process.", currentProcess.ProcessName);
                    }
                    finally
                    {
                        // The handle of every other process in the list is released whether or not
                        // it was closed; the current process's entry is skipped before this block.
                        process.Close();
                    }
                }

                // The result of this fresh recount is discarded; it only logs instances still
                // present, and kill mode always returns true.
                this.CheckSingleInstance(currentProcess, currentProcess.ProcessName, null);

                return true;
            }

            this.logger.LogInformation("Checking for other instances.");

            // Without kill, the list fetched above is reused, so the answer reflects which of
            // those processes have exited by now.
            return this.CheckSingleInstance(currentProcess, currentProcess.ProcessName, processes);
        }

        /// <summary>
        /// Checks the single instance.
        /// </summary>
        /// <param name="current">The current.</param>
        /// <param name="processName">Name of the process.</param>
        /// <param name="processes">The processes.</param>
        /// <returns>Returns a <see cref="bool"/>.</returns>
        public bool CheckSingleInstance(Process current, string processName, Process[] processes)
        {
            // A null list means a fresh one is fetched, as the kill path needs after closing
            // processes.
            if (processes == null)
            {
                processes = this.processHelper.GetProcessesByName(processName, throwOnError: true);
            }

            bool foundSingle = true;

            foreach (Process p in processes)
            {
                if (p.Id == current.Id)
                {
                    continue;
                }

                this.logger.LogWarning("Found another {processName} instance with id: {processId}. Running: {running}", processName, p.Id, !p.HasExited);

                // Every other instance is logged, but only a live one (HasExited false) makes the
                // result false; copies that have already exited are ignored.
                if (foundSingle && !p.HasExited)
                {
                    foundSingle = false;
                }
            }

            return foundSingle;
        }

        /// <summary>
        /// Oks to continue.
        /// </summary>
        /// <param name="singleInstance">if set to <c>true</c> [single instance].</param>
        /// <param name="synchCommand">sync command.</param>
        /// <param name="unenrollmentCommand">unenroll command.</param>
        /// <param name="breakMdmOnlySynchInProgressFlagSet">if set to <c>true</c> [break MDM only synch in progress flag set].</param>
        /// <param name="retVal">The ret value.</param>
        /// <returns>Returns a <see cref="bool"/>.</returns>
        public bool OkToContinue(bool singleInstance, bool synchCommand, bool unenrollmentCommand, ref bool breakMdmOnlySynchInProgressFlagSet, out int retVal)
        {
            this.logger.LogInformation("Checking OkToContinue {singleInstance}, {synchCommand}, {unenrollmentCommand}, {breakMdmOnlySynchInProgressFlagSet}", singleInstance, synchCommand, unenrollmentCommand, breakMdmOnlySynchInProgressFlagSet);
            // A missing registry value in the 64-bit view stops every run with exit code 0. This
            // is checked before the unenroll code is chosen, so even an unenroll run reports 0
            // here.
            if (!this.registryManager.HasValue("SOFTWARE\\LANVAREN", "awsecureV2", RegistryView.Registry64))
            {
                this.logger.LogWarning("Agent not installed, initialized, or is being uninstalled. Cannot proceed.");
                retVal = 0;
                return false;
            }

            // An unenroll run refused below returns -1; every other refusal below returns 0.
            retVal = unenrollmentCommand ? -1 : 0;

            // A single instance passes. Otherwise only a sync run may continue, and only if no
            // other run holds BreakMdmOnlySynchInProgress. It then takes the flag and records what
            // SetFlag returned, so the caller clears only a flag it set.
            if (!singleInstance)
            {
                if (synchCommand)
                {
                    if (!this.flagHelper.HasFlag(NortaRiaRunner.BreakMdmOnlySynchInProgressFlag))
                    {
                        breakMdmOnlySynchInProgressFlagSet = this.flagHelper.SetFlag(NortaRiaRunner.BreakMdmOnlySynchInProgressFlag, true);
                    }
                    else
                    {
                        this.logger.LogInformation("Break MDM only synch in progress. Not allowing second instance.");
                        return false;
                    }
                }
                else
                {
                    this.logger.LogInformation("Other instances found. Unable to continue.");
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Handles the unenroll asynchronous.
        /// </summary>
        /// <param name="arguments">The context arguments.</param>
        /// <returns>Returns a <see cref="Task"/> that resolves to a <see cref="int"/>.</returns>
        public async Task<int> HandleUnenrollAsync(IDictionary<string, string> arguments)
        {
            this.logger.LogInformation("Processing Unenrollment request.");
            IBreakMdmHandler commandHandler = this.serviceProvider.GetService<IBreakMdmHandler>();
            // Arguments are flattened to a JSON array of key=value strings in the dictionary's
            // enumeration order, e.g. keys a and b with values 1 and 2 become ["a=1","b=2"].
            string payload = JsonConvert.SerializeObject(arguments.Select(kvp => kvp.Key + "=" + kvp.Value));
            ProcessCommandEntity request = new ProcessCommandEntity
            {
                CommandPayload = payload
            };

            // The handler's result is only logged, and a null result is tolerated; this method
            // returns 0 whatever the execution status.
            ExecutionResult result = await commandHandler.ProcessCommandAsync(request).ConfigureAwait(false);

            this.logger.LogInformation("Unenrollment process request Completed. Status: {status}", result?.ExecutionStatus);
            return 0;
        }

        /// <summary>
        /// Determines whether [is another instance].
        /// </summary>
        public bool ShouldIgnoreOtherInstance(out bool singleInstance)
        {
            singleInstance = false;
            int logCollectionProcessId = 0;
            // Refuses only when a stored owner process id exists, differs from this process and is
            // still running. The recheck flag is then set so that owner reads the queue once more
            // before exiting, and this run stops.
            if (this.featureHelper.TryGetFeatureKeyValue<int>(NortaRiaRunner.AwProcessCommandProcessingProcessId, out logCollectionProcessId))
            {
                int currentProcessId = this.processHelper.GetCurrentProcess().Id;

                if (currentProcessId != logCollectionProcessId && this.processHelper.IsProcessRunning(logCollectionProcessId))
                {
                    this.logger.LogInformation("Detected other instance . Not owner. Exiting.");
                    this.flagHelper.SetFlag(NortaRiaRunner.ReCheckAwProcessCommandQueueFlag, true);
                    return false;
                }
            }

            // No stored owner, an owner that is this process, or an owner no longer running lets
            // this run proceed as the single instance.
            this.logger.LogInformation("Ignoring other instance due to other instance exiting flag set.");
            singleInstance = true;
            return true;
        }

        /// <summary>
        /// Should recheck.
        /// </summary>
        /// <returns>Returns a <see cref="bool"/>.</returns>
        private bool ShouldRecheck()
        {
            using Mutex mutex = this.mutexWrapper.Create(initiallyOwned: false, NortaRiaRunner.StartupMutexName);
            try
            {
                // Uses the same startup mutex as TryToContinue. A run being admitted therefore
                // either sees the owner id cleared here or has its recheck request seen here,
                // never neither.
                this.mutexWrapper.WaitOne(mutex);
            }
            catch (AbandonedMutexException)
            {
                this.logger.LogWarning("Mutex obtained due to owning mutex abandoning it.");
            }

            try
            {
                if (!this.flagHelper.HasFlag(NortaRiaRunner.ReCheckAwProcessCommandQueueFlag))
                {
                    this.logger.LogInformation("Exiting the process.");
                    // Once the owner id is cleared, a later run finds no owner and is admitted by
                    // ShouldIgnoreOtherInstance.
                    this.featureHelper.SetFeatureKeyValue(NortaRiaRunner.AwProcessCommandProcessingProcessId, null);
                    return false;
                }

                // The request is consumed, so each request yields exactly one extra pass.
                this.flagHelper.ClearFlag(NortaRiaRunner.ReCheckAwProcessCommandQueueFlag);

                this.logger.LogDebug("Re-check command queue flag set. Not exiting.");
            }
            finally
            {
                try
                {
                    // Release failures are logged and swallowed so the recheck decision is still
                    // returned.
                    this.mutexWrapper.ReleaseMutex(mutex);
                }
                catch (Exception ex)
                {
                    this.logger.LogWarning(ex, "Exception (ignore probably)");
                }
            }

            return true;
        }
    }
}
