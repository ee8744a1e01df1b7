/*
 * Runs the cblauncher.exe tool for sensor installation and cleanup. It keeps the binary copied
 * from the agent's install folder into a fixed Program Files folder, and reads the outcome back
 * from the registry. Each run prepares the folder, refreshes the binary through a Polly copy retry
 * and stores timeout and interval in fields before starting the process and waiting for it. Sensor
 * installs rerun while the registry status asks for a retry, growing the timeout and the wait each
 * time, and the final status is saved through the settings object. Download failures or a busy
 * installer schedule a run-once timer event an hour later that fetches fresh URLs and installs
 * again.
 */
namespace EvviNo.Hub.Win32Agent.CbLauncherIntegration.Execution
{
    #region Using Directive

    using Polly;

    #endregion Using Directive

    using System;

    using System.Diagnostics;

    using System.IO;

    using System.Threading.Tasks;

    using VELVEREN.Win32.Agent.Entity.Process;
    using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;

    using VELVEREN.Win32.Utilities;
    using VELVEREN.Win32.Utilities.GenericHelper;
    using VELVEREN.Win32.Utilities.Extensions;
    using VELVEREN.Win32.Utilities.ProcessStartHelper;
    using VELVEREN.Win32.Utilities.RegistryManager;
    using VELVEREN.Win32.Utilities.Wrapper.Abstract;

    using VELVEREN.Win32.Agent.Entity.TimerThread;

    using CbLauncherIntegration.Entities;
    using CbLauncherIntegration.Settings;
    using static EvviNo.Hub.Win32Agent.CbLauncherIntegration.Constants.Constants;

    using Microsoft.Extensions.Logging;

    using Microsoft.Win32;

    using EvviNo.Hub.Win32Agent.Common.Util;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// The constructor checks every dependency for null except the logger. The two int fields are
    /// the only state that changes between calls.
    /// </summary>
    public sealed class CbLauncherExecutionHelper : ICbLauncherExecutionHelper

    {
        private readonly IHelper helper;

        private readonly IAwProcess awProcess;

        private readonly IFileSystemWrapper fileSystemWrapper;

        private readonly IRegistryManager registryManager;

        private readonly ICbLauncherSettings cblauncherSettings;

        private readonly ITimerTask timerTask;

        private readonly ILogger<CbLauncherExecutionHelper> logger;

        /// <summary>
        /// Process wait in milliseconds for the next cblauncher run. It is set at the start of each
        /// run and multiplied by the execute retry handler. The retried delegate reads this field,
        /// so each rerun gets the grown value.
        /// </summary>
        private int processTimeOut;

        /// <summary>
        /// Base retry wait in milliseconds, shared by the copy and execute retry policies, which
        /// fall back to the interval argument when it is zero. The copy handler can double it
        /// during environment preparation, so install sets it again afterwards.
        /// </summary>
        private int retryTimeInterval;

        public CbLauncherExecutionHelper(
            ITimerTask timerTask,
            IAwProcess awProcess,
            IHelper helper,
            IFileSystemWrapper fileSystemWrapper,
            IRegistryManager registryManager,
            ICbLauncherSettings cblauncherSettings,
            ILogger<CbLauncherExecutionHelper> logger)
        {
            Enforce.NotNull(timerTask, nameof(timerTask));
            Enforce.NotNull(awProcess, nameof(awProcess));
            Enforce.NotNull(helper, nameof(helper));
            Enforce.NotNull(fileSystemWrapper, nameof(fileSystemWrapper));
            Enforce.NotNull(registryManager, nameof(registryManager));
            Enforce.NotNull(cblauncherSettings, nameof(cblauncherSettings));
            this.timerTask = timerTask;
            this.awProcess = awProcess;
            this.helper = helper;
            this.fileSystemWrapper = fileSystemWrapper;
            this.registryManager = registryManager;
            this.cblauncherSettings = cblauncherSettings;
            this.logger = logger;
        }

        /// <summary>
        /// This method executes CbLauncher for cleanup
        /// </summary>
        public void StartCbLauncherCleanup(int processTimeOut)
        {
            try
            {
                // Uses the default retry interval. Its bool result is ignored here, so cleanup
                // proceeds even if preparation failed.
                this.PrepareEnvironmentForCbLauncherExecution();
                this.SetProcessTimeout(processTimeOut);

                var cblauncherDestinationFilePath = this.GetCbLauncherDestinationFilePath();
                var arguments = " --installtype LORDADEX --installtask CLEANUP";
                this.logger.LogInformation("Calling cblauncher for  --installtype LORDADEX --installtask CLEANUP");

                // Neither the ExecutionResult nor the exit code is checked; only exceptions are
                // logged by the catch below. A zero or negative timeout is replaced by
                // CbLauncherProcessTimeOut inside ExecuteProcess.
                this.ExecuteProcess(cblauncherDestinationFilePath, arguments, this.processTimeOut);
            }
            catch (Exception ex)
            {
                this.logger.LogError(
                    ex,
                    "Exception");
            }
        }

        /// <summary>
        /// This method executes CbLauncher for SensorInstall and retry after some time if CbLauncher.exe
        /// is Busy
        /// </summary>
        public async Task StartCbLauncherInstallSensorAsync(
            string cbsensorMsiURL,
            string cbsensorConfigURL,
            int processTimeOut,
            int retryActionTimeInterval)
        {
#pragma warning disable CA1031 // Do not catch general exception types
            try
            {
                // If either URL is blank the call ends before anything runs, so nothing is saved
                // and no timer event is scheduled.
                if(string.IsNullOrWhiteSpace(cbsensorMsiURL) || string.IsNullOrWhiteSpace(cbsensorConfigURL))
                {
                    this.logger.LogInformation("Both CbSensorMSIURL and CbSensorConfigURL are required to execute cblauncher.");
                    return;
                }
                // Install catches its own exceptions, so the registry status is read afterwards
                // whether the run completed, timed out or never started.
                await this.InstallSensorCbLauncher(cbsensorMsiURL, cbsensorConfigURL, processTimeOut, retryActionTimeInterval).ConfigureAwait(false);
                CbSensorInstallStatusType cbsensorInstallStatus = this.GetCbSensorInstallStatusValue();
                // The status is persisted on every pass that gets here, including
                // CbLauncherStatusKeyMissing when the registry key or value is absent.
                await this.cblauncherSettings.SaveCbSensorInstallStatusAsync(cbsensorInstallStatus).ConfigureAwait(false);
                // Only these three statuses defer another attempt. Any other outcome, success
                // included, ends here without scheduling.
                if(cbsensorInstallStatus == CbSensorInstallStatusType.SensorDownloadPackageFailedError ||
                     cbsensorInstallStatus == CbSensorInstallStatusType.SensorDownloadConfigFailedError ||
                     cbsensorInstallStatus == (CbSensorInstallStatusType)MsiInstallationStatusType.AnotherInstallationRunningError)
                {
                    this.logger.LogInformation("CbSensor Install Status {cbsensorInstallStatus} so retry after {timespan} minutes", cbsensorInstallStatus, TimeSpan.FromHours(1));
                    if(this.timerTask == null)
                    {
                        this.logger.LogWarning("TimerThread is not initialized so no subscription to execute cblauncher later.");
                    }
                    // Registers an event an hour from now under the run-once key. The callback
                    // clears that key before reinstalling, and another failure comes back here and
                    // schedules the next hour, so attempts chain until a different status appears.
                    this.timerTask?.SubscribeAsyncFromTime(
                              EventKey.CbLauncherExecutaionRunOnceKey, DateTime.Now.AddHours(1), 0, Recurrence.Minute, this.StartCbLauncherResilienceAsync);
                }
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Error in Starting cbLauncher.exe");
            }
#pragma warning restore CA1031 // Do not catch general exception types
        }
        /// <summary>
        /// Polly result predicate for the install policy. SensorInstallationSuccess and
        /// SensorAlreadyInstalled never retry. Any other status retries when its name does not
        /// parse as an MsiInstallationStatusType, or when it parses to
        /// AnotherInstallationRunningError. If the cast busy value has no name in
        /// CbSensorInstallStatusType, its ToString is the number, which parses back to that member.
        /// </summary>
        private static bool IsCbLauncherRetryNeeded(CbSensorInstallStatusType status)
        {
            bool isCbLauncherBusy = !Enum.TryParse(status.ToString(), true, out MsiInstallationStatusType msiinstallationStatusType) || msiinstallationStatusType == MsiInstallationStatusType.AnotherInstallationRunningError;
            var cbLauncherstatusNeedsRetry = status != CbSensorInstallStatusType.SensorInstallationSuccess && status != CbSensorInstallStatusType.SensorAlreadyInstalled;
            return isCbLauncherBusy && cbLauncherstatusNeedsRetry;
        }

        /// <summary>
        /// Replaces every double quote with %22 so a URL cannot end the quoted --pkgurl or --cfgurl
        /// argument early; for example a"b becomes a%22b. Null stays null, and string.Format then
        /// inserts an empty string.
        /// </summary>
        private static string EscapeArgumentQuotes(string value)
        {
            return value?.Replace("\"", "%22");
        }

        private async Task StartCbLauncherResilienceAsync()
        {
            try
            {
                // Reads the registry again rather than using the saved status, so a status changed
                // by a cblauncher run in the meantime decides what happens.
                var cbsensorInstallStatus = this.GetCbSensorInstallStatusValue();
                this.logger.LogInformation("Start CbLauncherResilience CbSensorInstallStatus is : {cbsensorInstallStatus}", cbsensorInstallStatus);
                // The two download failures and a busy installer (the statuses the deferred run is
                // scheduled for) lead to a new install attempt with fresh URLs.
                if (cbsensorInstallStatus > CbSensorInstallStatusType.SensorInstallationSuccess
                    || cbsensorInstallStatus == (CbSensorInstallStatusType)MsiInstallationStatusType.AnotherInstallationRunningError)
                {
                    // The outer test also lets through statuses numerically above
                    // SensorInstallationSuccess that are not one of these three. For those the
                    // event stays subscribed and nothing else runs.
                    if (cbsensorInstallStatus == CbSensorInstallStatusType.SensorDownloadPackageFailedError
                        || cbsensorInstallStatus == CbSensorInstallStatusType.SensorDownloadConfigFailedError
                        || cbsensorInstallStatus == (CbSensorInstallStatusType)MsiInstallationStatusType.AnotherInstallationRunningError)
                    {
                        this.logger.LogInformation("Unsubscribing {eventKey} Event from TimerTask.", EventKey.CbLauncherExecutaionRunOnceKey);
                        // Removing the key first makes the event run once. A further failure
                        // inside the reinstall subscribes it anew.
                        this.timerTask?.UnsubscribeAllEvents(EventKey.CbLauncherExecutaionRunOnceKey);
                        (bool cbsensorURLsReceived, string cbsensorMsiURL, string cbsensorConfigURL) = await this.cblauncherSettings.IsCbSensorURLsAvailableAsync().ConfigureAwait(false);
                        // When settings hold no URLs, nothing is retried and no event remains, so
                        // the chain stops until the public install is called again.
                        if (cbsensorURLsReceived)
                        {
                            // Uses the constant timeout and interval, not the values of the
                            // original request.
                            await this.StartCbLauncherInstallSensorAsync(cbsensorMsiURL, cbsensorConfigURL, CbLauncherProcessTimeOut, CbLauncherProcessRetryTimeInterval).ConfigureAwait(false);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                this.logger.LogError(
                    ex,
                    "Exception");
            }
        }

        /// <summary>
        /// Prepares the binary, then runs the SENSOR_INSTALL task under a Polly policy that makes
        /// at most three runs. No outcome is returned; callers read it from the registry.
        /// </summary>
        private async Task InstallSensorCbLauncher(
            string cbsensorPackageURL,
            string cbsensorConfigURL,
            int processTimeOut = CbLauncherProcessTimeOut,
            int retryActionTimeInterval = CbLauncherProcessRetryTimeInterval)
        {
            try
            {
                var environmentStatus = this.PrepareEnvironmentForCbLauncherExecution(retryActionTimeInterval);
                // False only when preparation threw. The helpers it calls log their own errors and
                // return normally.
                if (environmentStatus != true)
                {
                    this.logger.LogInformation("Preparing Environment For CbLauncher Execution is failed so exiting.");
                    return;
                }
                this.SetProcessTimeout(processTimeOut);
                // Set after preparation because the copy retry handler may already have grown
                // retryTimeInterval. This resets it so install retries start from the requested
                // interval.
                this.SetRetryTimeInterval(retryActionTimeInterval);

                var cblauncherDestinationFilePath = this.GetCbLauncherDestinationFilePath();
                // Yields the LORDADEX SENSOR_INSTALL task arguments with each URL wrapped in
                // double quotes, after any quotes inside the URLs are escaped.
                var sensorInstallArguments = string.Format(" --installtype LORDADEX --installtask SENSOR_INSTALL --pkgurl \"{0}\" --cfgurl \"{1}\"", EscapeArgumentQuotes(cbsensorPackageURL), EscapeArgumentQuotes(cbsensorConfigURL));
                this.logger.LogInformation("Calling cblauncher for the SensorInstallCommand");
                // Example with processTimeOut 60000 and interval 30000. The first run waits up to
                // 60000 ms. On retry the delay is 30000×1 and the handler raises the timeout to
                // 60000/1×2 = 120000. The second run waits 120000 ms. Then the delay is 30000×2 =
                // 60000, and the handler sets interval 60000 and timeout 120000/2×3 = 180000 for
                // the last run. Integer division drops remainders.
                _ = await Policy
                .HandleResult<CbSensorInstallStatusType>(status => CbLauncherExecutionHelper.IsCbLauncherRetryNeeded(status))
                .WaitAndRetryAsync(2, retryAttempt => TimeSpan.FromMilliseconds(this.retryTimeInterval == 0 ? retryActionTimeInterval * retryAttempt : this.retryTimeInterval * retryAttempt), (result, timespan, retryCount, context) =>
                {
                    // Changes both fields before the wait and the next run. The status only
                    // chooses the log message, since the predicate has already decided to retry.
                    this.RetryExecuteCbLauncherHandler(result, retryCount);
                }).ExecuteAsync(() =>
                {
                    //Copy CBLauncher.exe if doesn't exist
                    this.EnforceCbLauncherBinaryAtVMTools();
                    // Reads the field, not the parameter, so the timeout grown by the handler
                    // applies to the rerun.
                    this.ExecuteProcess(cblauncherDestinationFilePath, sensorInstallArguments, this.processTimeOut);
                    // The policy predicate sees the registry status, not the process result.
                    return Task.FromResult(this.GetCbSensorInstallStatusValue());
                }).ConfigureAwait(false);

               
            }
            catch (Exception ex)
            {
                this.logger.LogError(
                    ex,
                    "Error occurred in SensorInstallCommand with cblauncher");
            }
        }

        /// <summary>
        /// Copies the binary only when the destination file is missing. Unlike
        /// UpdateCbLauncherBinary it checks no version or hash, and it ignores the copy result.
        /// Running before each install attempt restores a binary removed between retries.
        /// </summary>
        private void EnforceCbLauncherBinaryAtVMTools()
        {
            var cblauncherSourceFilePath = this.GetCbLauncherSourceFilePath();
            var cblauncherDestinationFilePath = this.GetCbLauncherDestinationFilePath();
            if (!this.fileSystemWrapper.IsFileExists(cblauncherDestinationFilePath))
            {
                if (this.fileSystemWrapper.IsFileExists(cblauncherSourceFilePath))
                {
                    var cblauncherFileVersion = this.fileSystemWrapper.GetFileVersionWithRevision(cblauncherSourceFilePath);
                    this.CopyCbLauncherBinaryToVMTools(
                        cblauncherSourceFilePath,
                        cblauncherDestinationFilePath,
                        cblauncherFileVersion
                    );
                }
            }
        }

        /// <summary>
        /// Creates the destination folder, stores the interval, then refreshes the binary. Each
        /// step catches and logs its own errors, so this catch only covers something escaping them.
        /// </summary>
        private bool PrepareEnvironmentForCbLauncherExecution(int retryActionTimeInterval = CbLauncherProcessRetryTimeInterval)
        {
            try
            {
                this.SetCbLauncherBinaryTargetLocation();

                this.SetRetryTimeInterval(retryActionTimeInterval);

                // Must run after SetRetryTimeInterval, because the copy policy's delay reads that
                // field.
                this.UpdateCbLauncherBinary(retryActionTimeInterval);
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Exception");

                return false;
            }

            return true;
        }

        /// <summary>
        /// Starts the file hidden and waits up to processTimeOut milliseconds. It reports Success
        /// once the process has exited in time, whatever its exit code. Failed results carry a
        /// short reason in Logs, which callers in this class do not inspect.
        /// </summary>
        private ExecutionResult ExecuteProcess(
            string executableFilePath,
            string commandLineArgs,
            int processTimeOut = CbLauncherProcessTimeOut)
        {
            // A zero or negative value falls back to CbLauncherProcessTimeOut.
            if (processTimeOut <= 0)
            {
                processTimeOut = CbLauncherProcessTimeOut;
            }

            // Exit code 1 is assumed until the process is seen to have exited, so a process not
            // reported as exited is logged as an error.
            var processResult = new ProcessResult { ExitCode = 1 };
            if (string.IsNullOrWhiteSpace(executableFilePath))
            {
                return new ExecutionResult
                {
                    ExecutionStatus = ExecutionStatus.Failed,
                    Logs = "Path cannot be empty",
                };
            }

            if (!this.fileSystemWrapper.IsFileExists(executableFilePath))
            {
                this.logger.LogError("Path {executableFilePath} does not exist.", executableFilePath);

                return new ExecutionResult
                {
                    ExecutionStatus = ExecutionStatus.Failed,
                    Logs = "Path " + executableFilePath + " does not exist.",
                };
            }

            // The timeout is in milliseconds; for example 600000 is logged as 10 minutes.
            this.logger.LogInformation("Start : {executableFilePath} with ProcessTimeOut : {time} Minutes", executableFilePath, TimeSpan.FromMilliseconds(processTimeOut).TotalMinutes);
            try
            {
                // With UseShellExecute false the executable is started directly with these
                // arguments rather than through the shell.
                var startInfo = new ProcessStartInfo
                {
                    WindowStyle = ProcessWindowStyle.Hidden,
                    CreateNoWindow = false,
                    FileName = executableFilePath,
                    Arguments = commandLineArgs,
                    UseShellExecute = false,
                };

                if (!this.awProcess.Start(startInfo))
                {
                    this.logger.LogError("Could not launch {FileName}.", startInfo.FileName);

                    return new ExecutionResult
                    {
                        ExecutionStatus = ExecutionStatus.Failed,
                        Logs = "Failed to start the process.",
                    };

                }

                // A timeout returns Failed without reading any exit code.
                if (!this.awProcess.WaitForExit(processTimeOut))
                {
                    this.logger.LogError("Maximum timeout Exceeded.");

                    return new ExecutionResult
                    {
                        ExecutionStatus = ExecutionStatus.Failed,
                        Logs = "Maximum timeout Exceeded.",
                    };
                }

                if (this.awProcess.HasExited)
                {
                    processResult.ExitCode = this.awProcess.ExitCode;
                }

                // Only exit code 1 is logged; other non-zero codes pass silently and still give
                // Success.
                if (processResult.ExitCode == 1)
                {
                    this.logger.LogError(
                        "Error while invoking '{FileName}'. {StandardOutput}",
                        startInfo.FileName,
                        processResult.StandardOutput);
                }
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Error occured while executing {executableFilePath}", executableFilePath);
                return new ExecutionResult
                {
                    ExecutionStatus = ExecutionStatus.Failed,
                    Logs = "Failed to start the process.",
                };
            }

            return new ExecutionResult
            {
                ExecutionStatus = ExecutionStatus.Success,
                Logs = executableFilePath + " Executed Successfully",
            };
        }

        /// <summary>
        /// Creates the folder that GetCbLauncherDestinationFilePath points into; both build the
        /// same path and must stay in step. On 64-bit Windows, %ProgramW6432% gives the native
        /// Program Files folder even for a 32-bit process, where ProgramFiles would resolve to the
        /// x86 folder.
        /// </summary>
        private void SetCbLauncherBinaryTargetLocation()
        {
            try
            {
                var cblauncherBinaryDestinationDirectory
                    = Environment.Is64BitOperatingSystem
                        ? $@"{Environment.ExpandEnvironmentVariables("%ProgramW6432%")}\EvteTo\EvteTo Tools"
                        : $@"{Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles)}\EvteTo\EvteTo Tools";
                if (!this.fileSystemWrapper.IsDirectoryExists(cblauncherBinaryDestinationDirectory))
                {
                    this.logger.LogInformation(
                        "Target Directory does not exist :{cblauncherDestinationFolderPath} ",
                        cblauncherBinaryDestinationDirectory);

                    this.fileSystemWrapper.CreateDirectory(cblauncherBinaryDestinationDirectory);
                }
            }
            catch (Exception ex)
            {
                // Failure is only logged; the later copy then fails and the copy policy retries
                // it.
                this.logger.LogError(
                    ex,
                    "Exception");
            }
        }

        private void SetProcessTimeout(int processTimeOut)
        {
            this.processTimeOut = processTimeOut;
        }

        private void SetRetryTimeInterval(int retryTimeInterval)
        {
            this.retryTimeInterval = retryTimeInterval;
        }

        /// <summary>
        /// Replaces the destination binary when ShouldReplaceCBlauncherBinary says so, retrying up
        /// to twice while the copy returns false. Waits are interval×1, then interval×2 ms. A
        /// missing source or no need to replace counts as success, so no retry happens.
        /// </summary>
        private void UpdateCbLauncherBinary(int retryActionTimeInterval)
        {
            try
            {
                _ = Policy<bool>.HandleResult(status => !status)
                            .WaitAndRetry(2, retryAttempt => TimeSpan.FromMilliseconds(this.retryTimeInterval == 0 ? retryActionTimeInterval * retryAttempt : this.retryTimeInterval * retryAttempt), (result, timespan, retryAttempt, context) =>
                            {
                                this.RetryCopyOperationHandler(retryAttempt);
                            }).Execute(() =>
                            {
                                // Checked again on every attempt, so a retry stops copying once
                                // the destination already matches.
                                if (this.ShouldReplaceCBlauncherBinary())
                                {
                                    var cblauncherSourceFilePath = this.GetCbLauncherSourceFilePath();
                                    var cblauncherDestinationFilePath = this.GetCbLauncherDestinationFilePath();
                                    if (this.fileSystemWrapper.IsFileExists(cblauncherSourceFilePath))
                                    {
                                        var cblauncherFileVersion = this.fileSystemWrapper.GetFileVersionWithRevision(cblauncherSourceFilePath);
                                        return this.CopyCbLauncherBinaryToVMTools(
                                            cblauncherSourceFilePath,
                                            cblauncherDestinationFilePath,
                                            cblauncherFileVersion
                                        );
                                    }
                                }
                                return true;
                            });
            }
            catch (Exception ex)
            {
                this.logger.LogError(
                    ex,
                    "Exception");
            }
        }

        /// <summary>
        /// Overwrites the destination file. A null version affects only the log text, which then
        /// shows three dots. Any exception returns false, and that is what drives the copy retry.
        /// </summary>
        private bool CopyCbLauncherBinaryToVMTools(
            string cblauncherSourceFilePath,
            string cblauncherDestinationFilePath,
            Version cblauncherFileVersion)
        {
            try
            {
                var cblauncherFileVersionNumber =
                    $"{cblauncherFileVersion?.Major}.{cblauncherFileVersion?.Minor}.{cblauncherFileVersion?.Build}.{cblauncherFileVersion?.Revision}";
                this.fileSystemWrapper.CopyFile(cblauncherSourceFilePath, cblauncherDestinationFilePath, true);
                this.logger.LogInformation("CbLauncher Binary has been updated with Version {cblauncherFileVersionNumber} in {cblauncherDestinationFilePath}.", cblauncherFileVersionNumber, cblauncherDestinationFilePath);
                return true;
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Error in Copying cbLauncher.exe To {cblauncherDestinationFilePath}.", cblauncherDestinationFilePath);
                return false;
            }
        }

        private string GetCbLauncherSourceFilePath()
        {
            // The source lies under the agent's install path taken from IHelper.
            return Path.Combine(this.helper.InstallPath, "EvteTo Tools", "cblauncher.exe");
        }

        private string GetCbLauncherDestinationFilePath()
        {
            // Uses the same folder logic as SetCbLauncherBinaryTargetLocation.
            return Path.Combine(
                    Environment.Is64BitOperatingSystem
                        ? $@"{Environment.ExpandEnvironmentVariables("%ProgramW6432%")}\EvteTo\EvteTo Tools"
                        : $@"{Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles)}\EvteTo\EvteTo Tools",
                    "cblauncher.exe");
        }

        /// <summary>
        /// Decides whether to copy. A missing source gives false. With a destination present, equal
        /// versions with equal hashes give false, and an older source gives false. A newer source,
        /// an equal version with different content, or a missing destination give true. Any
        /// exception during the comparison also gives true, so the copy is attempted.
        /// </summary>
        private bool ShouldReplaceCBlauncherBinary()
        {
            var cblauncherSourceFilePath = this.GetCbLauncherSourceFilePath();
            var cblauncherDestinationFilePath = this.GetCbLauncherDestinationFilePath();
            try
            {
                if (!this.fileSystemWrapper.IsFileExists(cblauncherSourceFilePath))
                {
                    this.logger.LogError("Error {cblauncherSourceFilePath} doesn't exist.", cblauncherSourceFilePath);
                    return false;
                }

                if (this.fileSystemWrapper.IsFileExists(cblauncherDestinationFilePath))
                {
                    //compare versions
                    var sourceVersionInfo = this.fileSystemWrapper.GetFileVersionWithRevision(cblauncherSourceFilePath);
                    var targetVersionInfo = this.fileSystemWrapper.GetFileVersionWithRevision(cblauncherDestinationFilePath);
                    // CompareTo is negative when the source is older and zero when equal. The &&
                    // on the next line means hashes are computed only for equal versions.
                    var compareToResult = sourceVersionInfo.CompareTo(targetVersionInfo);
                    if (compareToResult == 0 && IsHashValueEqual(cblauncherSourceFilePath, cblauncherDestinationFilePath))
                    {
                        //Current Version in VM Tools is upto dated
                        this.logger.LogInformation(
                             "{Executable} Version {sourceVersionInfo} is same as {targetVersionInfo} in {cblauncherDestinationFilePath}.",
                             "cblauncher.exe",
                             sourceVersionInfo,
                             targetVersionInfo,
                             cblauncherDestinationFilePath);
                        return false;
                    }
                    else if (compareToResult < 0)
                    {
                        this.logger.LogInformation(
                             "{ExecutableName} Version {sourceVersionInfo} is lower than {targetVersionInfo} in {cblauncherDestinationFilePath}.",
                             "cblauncher.exe",
                             sourceVersionInfo,
                             targetVersionInfo,
                             cblauncherDestinationFilePath);
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Exception");
            }
            return true;
        }

        /// <summary>
        /// Compares the hashes from IHelper.GetFileHash with Equals. A null source hash would
        /// throw, which ShouldReplaceCBlauncherBinary catches and treats as needing a copy.
        /// </summary>
        private bool IsHashValueEqual(string sourceFilePath, string destinationFilePath)
        {
            var sourceFileHash = this.helper.GetFileHash(sourceFilePath);
            var distFileHash = this.helper.GetFileHash(destinationFilePath);
            return sourceFileHash.Equals(distFileHash);
        }

        /// <summary>
        /// Grows the timing fields for the next install run. For attempt n the timeout becomes
        /// timeout/n×(n+1), so timeouts run P, 2P, 3P. The interval becomes interval/(n−1, or 1
        /// when n is 1)×n, so it stays R after the first retry and becomes 2R after the second.
        /// </summary>
        private void RetryExecuteCbLauncherHandler(DelegateResult<CbSensorInstallStatusType> result, int retryAttempt)
        {
            try
            {
                // Decides only which message is logged below.
                var isValidInstallationResult = Enum.TryParse(result.Result.ToString(), true, out MsiInstallationStatusType msiinstallationStatusType) && Enum.IsDefined(typeof(MsiInstallationStatusType), msiinstallationStatusType);
                int processTimes = this.processTimeOut / retryAttempt;
                int retryTimes = this.retryTimeInterval / (retryAttempt == 1 ? retryAttempt : retryAttempt - 1);
                this.SetProcessTimeout(processTimes * (retryAttempt + 1));
                this.SetRetryTimeInterval(retryTimes * retryAttempt);
                if (isValidInstallationResult && msiinstallationStatusType != MsiInstallationStatusType.AnotherInstallationRunningError)
                {
                    this.logger.LogInformation("No Retry on cblauncher execution as CbLauncherInstallStatus is {status}", msiinstallationStatusType.GetDescription());
                }
                else
                {
                    // Holds for both retries the policy makes.
                    if (retryAttempt <= 2)
                    {
                        this.logger.LogInformation("CbLauncherInstallStatus is {result}, do retry after {time} Minutes", result.Result, TimeSpan.FromMilliseconds(this.retryTimeInterval).TotalMinutes);
                    }
                }
            }
            catch (Exception ex)
            {
                this.logger.LogError(
                    ex,
                    "Exception");
            }
        }

        /// <summary>
        /// Same interval growth as the install handler: unchanged on the first copy retry, doubled
        /// on the second. The policy has already computed the current wait, so the logged time
        /// equals the wait about to be taken.
        /// </summary>
        private void RetryCopyOperationHandler(int retryAttempt)
        {
            int retryTimes = this.retryTimeInterval / (retryAttempt == 1 ? retryAttempt : retryAttempt - 1);
            this.SetRetryTimeInterval(retryTimes * retryAttempt);
            if (retryAttempt <= 2)
            {
                this.logger.LogInformation("CopyCbLauncherBinaryToVMTools is failed, do retry after {time} Minutes", TimeSpan.FromMilliseconds(this.retryTimeInterval).TotalMinutes);
            }
        }

        /// <summary>
        /// Opens HKLM in the 64-bit view on 64-bit Windows, so a 32-bit process reads the native
        /// key rather than the redirected one. The base key is disposed here and the returned
        /// subkey belongs to the caller. Any exception yields null, which the caller treats as a
        /// missing key.
        /// </summary>
        private RegistryKey GetCbLauncherSubKey()
        {
            try
            {
                RegistryView is32Flag = Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32;
                using (var baseKey = this.registryManager.OpenBaseKey(RegistryHive.LocalMachine, is32Flag))
                {
                    return this.registryManager.OpenSubKey(baseKey, "SOFTWARE\\EvteTo, Inc.\\CbLauncher\\");
                }
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Failed to get subkey : SOFTWARE\\EvteTo, Inc.\\CbLauncher\\ ");
                return null;
            }
        }

        /// <summary>
        /// Reads the Cb.InstallStatus text and maps it to CbSensorInstallStatusType; a missing key
        /// or blank value gives CbLauncherStatusKeyMissing. Enum.TryParse accepts names
        /// case-insensitively and numeric text, and an undefined number is returned as that raw
        /// value, so callers can compare it with the cast busy value. Text that parses as neither
        /// leaves the enum's default.
        /// </summary>
        private CbSensorInstallStatusType GetCbSensorInstallStatusValue()
        {
            const string registryValueCbInstallStatus = "Cb.InstallStatus";
            const string registryValueCbLauncherversion = "Cb.LauncherVersion";
            var cblauncherRegistryKey = this.GetCbLauncherSubKey();
            if (cblauncherRegistryKey == null)
            {
                this.logger.LogError($"Registry Key SOFTWARE\\EvteTo, Inc.\\CbLauncher\\ doesn't exist.");
                return CbSensorInstallStatusType.CbLauncherStatusKeyMissing;
            }
            var cblauncherInstallValue = Convert.ToString(this.registryManager.GetValue(cblauncherRegistryKey, registryValueCbInstallStatus));
            if (string.IsNullOrWhiteSpace(cblauncherInstallValue))
            {
                cblauncherRegistryKey.Dispose();
                this.logger.LogError($"Registry Key SOFTWARE\\EvteTo, Inc.\\CbLauncher\\Cb.InstallStatus doesn't exist.");
                return CbSensorInstallStatusType.CbLauncherStatusKeyMissing;
            }
            var isValidCbSensorinstallResult = Enum.TryParse(cblauncherInstallValue, true, out CbSensorInstallStatusType cbsensorinstallResult) && Enum.IsDefined(typeof(CbSensorInstallStatusType), cbsensorinstallResult);
            if (isValidCbSensorinstallResult)
            {
                this.logger.LogInformation(@"{CbLauncherKey}{CbLauncherInstallStatus} : {sensorInstallStatus}", "SOFTWARE\\EvteTo, Inc.\\CbLauncher\\", registryValueCbInstallStatus, cbsensorinstallResult);
            }
            else
            {
                // The MSI parse only supplies a readable description for the log; it does not
                // change the returned value.
                var isValidInstallationResult = Enum.TryParse(cblauncherInstallValue, true, out MsiInstallationStatusType msiinstallationStatusType) && Enum.IsDefined(typeof(MsiInstallationStatusType), msiinstallationStatusType);
                if (isValidInstallationResult)
                {
                    this.logger.LogInformation(@"{CbLauncherKey}{CbLauncherInstallStatus} : {installationStatus}",
                        "SOFTWARE\\EvteTo, Inc.\\CbLauncher\\", registryValueCbInstallStatus, msiinstallationStatusType.GetDescription());
                }
            }
            // The version is read only for logging. The key is disposed before returning, both
            // here and on the blank-value path.
            var cblauncherVersionValue = Convert.ToString(this.registryManager.GetValue(cblauncherRegistryKey, registryValueCbLauncherversion));
            cblauncherRegistryKey.Dispose();
            this.logger.LogInformation(@"{CbLauncherKey}{CbLauncherVersion} : {cblauncherVersion}",
                "SOFTWARE\\EvteTo, Inc.\\CbLauncher\\", registryValueCbLauncherversion, cblauncherVersionValue);
            return cbsensorinstallResult;
        }
    }
}
