/*
 * Decides which single job a command-processor run performs and returns its exit code.
 * ExecuteAsync moves from a repair trigger, through a process-count check and a mutex-guarded
 * admission step (TryToContinue), to enrollment, diagnostic log collection, unenrollment or, by
 * default, the command-queue loop run by the helper. Flags and feature values written here are
 * shared with other runs of the same executable. ReCheckAwProcessCommandQueueFlag asks the running
 * owner to read the queue again. AwProcessCommandProcessingProcessId records which process owns
 * the queue, and BreakMdmOnlySynchInProgress limits extra sync runs to one.
 */
namespace VELVEREN.Win32.NortaRia
{
    using VELVEREN.Win32.Agent.Entity;
    using VELVEREN.Win32.Utilities;
    using VELVEREN.Win32.Utilities.FeatureHelper;
    using VELVEREN.Win32.Utilities.Flags;
    using VELVEREN.Win32.Utilities.Platforms.Windows.Wrapper.Abstract;
    using VELVEREN.Win32.NortaRia.ArgumentHandler;
    using VELVEREN.Win32.NortaRia.RepairDeem;
    using Microsoft.Extensions.Logging;
    using Microsoft.Extensions.DependencyInjection;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Threading;
    using System.Threading.Tasks;
    using EvviNo.WUA.Diagnostic.Business;
    using Intel.Ccs.Client;
    using VELVEREN.Win32.Agent.Entity.Diagnostic.Request;
    using VELVEREN.Win32.Agent.Entity.Diagnostic.Enums;
    using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;
    using EvviNo.Hub.Logging;
    using VELVEREN.Win32.Utilities.Wrapper.Abstract;

    /// <summary>
    /// Implements the <see cref="AW.Win32.NortaRia.INortaRia" />
    /// </summary>
    /// <seealso cref="AW.Win32.NortaRia.INortaRia" />
    public class NortaRiaRunner : INortaRia
    {
        /// <summary>
        /// The startup mutex name
        /// </summary>
        public const string StartupMutexName = "Global\\AwProcessCommandsSync";

        /// <summary>
        /// The exiting timeout seconds
        /// </summary>
        public const int ExitingTimeoutSeconds = 5;

        /// <summary>
        /// The break MDM only synch in progress flag
        /// </summary>
        public const string BreakMdmOnlySynchInProgressFlag = "BreakMdmOnlySynchInProgress";

        /// <summary>
        /// The re check aw process command queue flag
        /// </summary>
        public const string ReCheckAwProcessCommandQueueFlag = "ReCheckAwProcessCommandQueueFlag";

        /// <summary>
        /// The aw process command processing
        /// </summary>
        public const string AwProcessCommandProcessingProcessId = "AwProcessCommandProcessingProcessId";

        /// <summary>
        /// The prevent unenroll flag
        /// </summary>
        public const string PreventUnenrollFlag = "PreventUnenroll";

        /// <summary>
        /// The flag helper
        /// </summary>
        private readonly IFlagHelper flagHelper;

        /// <summary>
        /// The feature helper
        /// </summary>
        private readonly IFeatureHelper featureHelper;

        /// <summary>
        /// The process helper
        /// </summary>
        private readonly IProcessHelper processHelper;

        /// <summary>
        /// nortaRiaRunnerHelper
        /// </summary>
        private readonly INortaRiaRunnerHelper nortaRiaRunnerHelper;

        /// <summary>
        /// silentEnrollmentArgumentHandler 
        /// </summary>
        private readonly ISilentEnrollmentArgumentHandler silentEnrollmentArgumentHandler;

        /// <summary>
        /// mutexWrapper
        /// </summary>
        private readonly IMutexWrapper mutexWrapper;

        /// <summary>
        /// diagnosticHandler
        /// </summary>
        private readonly IDiagnosticHandler diagnosticHandler;

        /// <summary>
        /// fileSystemWrapper
        /// </summary>
        private readonly IFileSystemWrapper fileSystemWrapper;

        /// <summary>
        /// serviceProvider
        /// </summary>
        private readonly IServiceProvider serviceProvider;

        /// <summary>
        /// logger.
        /// </summary>
        private readonly ILogger<NortaRiaRunner> logger;
        /// <summary>
        /// Initializes a new instance of the <see cref="NortaRiaRunner"/> class.
        /// </summary>
        /// <param name="flagHelper">The flag helper.</param>
        /// <param name="featureHelper">The feature helper.</param>
        /// <param name="processHelper">The process helper.</param>
        /// <param name="serviceProvider">The service provider.</param>
        public NortaRiaRunner(IFlagHelper flagHelper, IFeatureHelper featureHelper, IProcessHelper processHelper, IServiceProvider serviceProvider, INortaRiaRunnerHelper nortaRiaRunnerHelper, ISilentEnrollmentArgumentHandler silentEnrollmentArgumentHandler, IMutexWrapper mutexWrapper, IDiagnosticHandler diagnosticHandler, IFileSystemWrapper fileSystemWrapper, ILogger<NortaRiaRunner> logger)
        {
            this.flagHelper = flagHelper;
            this.featureHelper = featureHelper;
            this.processHelper = processHelper;
            this.serviceProvider = serviceProvider;
            this.nortaRiaRunnerHelper = nortaRiaRunnerHelper;
            this.silentEnrollmentArgumentHandler = silentEnrollmentArgumentHandler;
            this.mutexWrapper = mutexWrapper;
            this.diagnosticHandler = diagnosticHandler;
            this.fileSystemWrapper = fileSystemWrapper;
            this.logger = logger;
        }

        /// <summary>
        /// Executes the specified command context.
        /// </summary>
        /// <param name="commandContext">The command context.</param>
        /// <returns>Returns <see cref="Task{int}" />.</returns>
        public async Task<int> ExecuteAsync(NortaRiaContext commandContext)
        {
            using IDisposable scope = this.logger.BeginCorrelationIdScope();
            // Repair runs before the single-instance check and the mutex, so it neither waits on
            // nor blocks other runs; 600 is passed to the repair trigger, and a false result maps
            // to exit code -1.
            if (commandContext.RepairDeem)
            {
                bool success = await this.serviceProvider.GetService<IRepairDeem>().TriggerRepairAsync(600).ConfigureAwait(false);
                return success ? 0 : -1;
            }
            // Enroll and unenroll runs ask the helper to close other instances started after this
            // one; other runs only learn whether another live instance exists. TryToContinue may
            // later change this value.
            bool singleInstance = await this.IsSingleInstanceAsync(commandContext).ConfigureAwait(false);

            // Becomes true only when this run itself raised the BreakMdmOnlySynchInProgress flag,
            // so the finally block clears the flag only for the run that took it.
            bool breakMdmOnlySynchInProgressFlagSet = false;
            int statusCode = 0;
            try
            {
                // Admission happens under the startup mutex. A false result ends the run with the
                // code OkToContinue chose: 0 normally, or -1 for an unenroll run refused because
                // other instances exist.
                if (!this.TryToContinue(commandContext, ref singleInstance, ref breakMdmOnlySynchInProgressFlagSet, out statusCode))
                {
                    return statusCode;
                }
                // Enrollment and log collection return before the proxy below is initialized, so
                // this method does not set the process default proxy for them.
                if (commandContext.Enroll)
                {
                    return await this.EnrollCommandContextAsync(commandContext.EnrollmentArguments).ConfigureAwait(false);
                }

                // Only a non-blank path selects log collection; an empty or whitespace path falls
                // through to unenroll or queue processing.
                if (!string.IsNullOrWhiteSpace(commandContext.LogCollectionPath))
                {
                    return this.CollectDiagnosticLogs(commandContext.LogCollectionPath);
                }

                // TryToContinue wrote the admission code through its out parameter (-1 for
                // unenroll runs); resetting it keeps that value out of the final result.
                statusCode = 0;

                IWebProxyAsync awProxy = this.serviceProvider.GetService<IWebProxyAsync>();
                await awProxy.InitializeAsync().ConfigureAwait(false);
                // The initialized proxy becomes the process-wide default for WebRequest, so later
                // HTTP calls in this process use it.
                System.Net.WebRequest.DefaultWebProxy = awProxy.WebProxy;
                if (commandContext.Unenroll)
                {
                    // With the PreventUnenroll flag present, the unenroll request is dropped yet
                    // reported as success (0).
                    if (this.flagHelper.HasFlag(PreventUnenrollFlag))
                    {
                        this.logger.LogInformation("Ignoring unenroll due to flag.");
                        return 0;
                    }

                    return await this.nortaRiaRunnerHelper.HandleUnenrollAsync(commandContext.UnEnrollmentArguments).ConfigureAwait(false);
                }

                // Cleared again just before the queue is processed. Requests raised earlier are
                // covered by this pass, and only requests raised afterwards make the helper loop
                // again.
                this.flagHelper.ClearFlag(ReCheckAwProcessCommandQueueFlag);
                (int statusCode, bool breakMdmOnlySynchInProgressFlagSet) commandResult = await nortaRiaRunnerHelper.HandleCommandsAsync(singleInstance, commandContext.Synch, commandContext.Unenroll).ConfigureAwait(false);
                statusCode = commandResult.statusCode;
                // OR-ed so that ownership of BreakMdmOnlySynchInProgress taken in either
                // TryToContinue or the helper loop is kept for the finally block.
                breakMdmOnlySynchInProgressFlagSet |= commandResult.breakMdmOnlySynchInProgressFlagSet;

                this.logger.LogInformation("Done processing baseline handlers.");
            }
            finally
            {
                // Runs on every exit after admission, including exceptions, so a sync run that
                // took the flag releases it for the next sync run.
                if (breakMdmOnlySynchInProgressFlagSet)
                {
                    this.flagHelper.ClearFlag(BreakMdmOnlySynchInProgressFlag);
                }
            }

            return statusCode;
        }

        /// <summary>
        /// Tries to continue.
        /// </summary>
        public bool TryToContinue(NortaRiaContext commandContext, ref bool singleInstance, ref bool breakMdmOnlySynchInProgressFlagSet, out int retVal)
        {
            using Mutex mutex = this.mutexWrapper.Create(initiallyOwned: false, StartupMutexName);
            // WaitOne is called without a timeout, so this run waits until any other run holding
            // the startup mutex releases it. An abandoned mutex still counts as acquired, and the
            // run proceeds.
            try
            {
                this.mutexWrapper.WaitOne(mutex);
            }
            catch (AbandonedMutexException)
            {
                this.logger.LogWarning("Mutex obtained due to owning mutex abandoning it.");
            }

            try
            {
                // When OkToContinue refuses, a run already judged single instance stops. A
                // non-single run gets a second chance from ShouldIgnoreOtherInstance, which sets
                // singleInstance to true when no stored owner is running or the owner is this
                // process.
                if (!this.nortaRiaRunnerHelper.OkToContinue(singleInstance, commandContext.Synch, commandContext.Unenroll, ref breakMdmOnlySynchInProgressFlagSet, out retVal))
                {
                    if (singleInstance || !this.nortaRiaRunnerHelper.ShouldIgnoreOtherInstance(out singleInstance))
                    {
                        return false;
                    }
                }

                // An admitted run becomes the queue owner. Earlier recheck requests are dropped
                // because this run is about to process the queue, and its process id is stored so
                // other runs can test it in ShouldIgnoreOtherInstance.
                this.flagHelper.ClearFlag(ReCheckAwProcessCommandQueueFlag);
                this.featureHelper.SetFeatureKeyValue(AwProcessCommandProcessingProcessId, this.processHelper.GetCurrentProcess().Id);
            }
            finally
            {
                try
                {
                    // Release failures are logged and swallowed, so they do not replace the
                    // admission result or an exception from the try block.
                    this.mutexWrapper.ReleaseMutex(mutex);
                }
                catch (Exception ex)
                {
                    this.logger.LogWarning(ex, "Exception (ignore probably)");
                }
            }

            // Reached only when admission succeeded; retVal keeps whatever OkToContinue wrote.
            return true;
        }

        /// <summary>
        /// Ensures the single instance.
        /// </summary>
        /// <returns>Returns a <see cref="Task"/> that resolves to a <see cref="bool"/>.</returns>
        private async Task<bool> IsSingleInstanceAsync(NortaRiaContext commandContext)
        {
            // Kill mode, which closes instances started after this one, is requested only for
            // enroll and unenroll runs.
            return await this.nortaRiaRunnerHelper.EnsureSingleInstanceAsync(commandContext.Unenroll || commandContext.Enroll).ConfigureAwait(false);
        }

        /// <summary>
        /// Enrolls the specified context.
        /// </summary>
        /// <param name="arguments">The context.</param>
        /// <returns>
        /// Returns a <see cref="Task" /> that resolves to a <see cref="int" />.
        /// </returns>
        private async Task<int> EnrollCommandContextAsync(IDictionary<string, string> arguments)
        {
            // Any status other than ExecutionStatus.Success becomes -1.
            return await this.silentEnrollmentArgumentHandler.HandleSilentEnrollmentAsync(arguments).ConfigureAwait(false) == ExecutionStatus.Success ? 0 : -1;
        }

        /// <summary>
        /// collect diagnostic logs
        /// </summary>   
        /// <returns>return 0/-1</returns>
        private int CollectDiagnosticLogs(string destinationFolderPath)
        {
            // The destination must already exist; it is not created. A missing folder returns -1
            // before any diagnostics are generated.
            if (!this.fileSystemWrapper.IsDirectoryExists(destinationFolderPath))
            {
                this.logger.LogError("Invalid path provided for generating Hub diagnostic logs. {path}", destinationFolderPath);
                return -1;
            }

            try
            {
                DiagnosticsOption diagnosticsOption = new DiagnosticsOption()
                {
                    LogRequest = new LogRequest()
                    {
                        LogAction = LogAction.GenerateAndZip,
                        PackageType = PackageType.HubDiag,
                        LogLevel = VELVEREN.Win32.Agent.Entity.Diagnostic.Enums.LogLevel.Info
                    }
                };
                // The handler generates and zips a Hub diagnostics package at Info level and
                // returns the zip path. The zip is then moved into the destination under its own
                // file name, e.g. a package named x.zip ends up as x.zip inside
                // destinationFolderPath.
                string zipFilePath = this.diagnosticHandler.StartDeviceDiagnosis(diagnosticsOption);
                this.fileSystemWrapper.FileMove(zipFilePath, Path.Combine(destinationFolderPath, this.fileSystemWrapper.GetFileName(zipFilePath)));
                return 0;
            }
            catch (Exception)
            {
                // Any exception from generation or the move maps to -1; the exception object
                // itself is not passed to the logger.
                this.logger.LogError("Failed to generated hub diagnostic logs. {path}", destinationFolderPath);
                return -1;
            }
        }
    }
}
