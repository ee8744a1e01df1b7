/*
 * Builds a dependency-injection container for a command-line PowerShell executor, then picks one
 * execution mode from the first argument and exits with a numeric status. Script text arrives as
 * base64 on the command line, on standard input or over a named pipe; each mode checks it, decodes
 * it as UTF-8 where it runs the script itself, hands it to the registered executer with a timeout,
 * prints the response as JSON, and turns the response status into the exit code. The admin stdin
 * mode acts as an outer process: it starts a pipe writer, launches the executor at the path it was
 * given in pipe mode, and relays that inner result. The shouldExit flag lets at most one mode run,
 * and a first argument that matches no mode falls through to the executer's own argument handling.
 * The static logger is assigned only after the container is built, so the helpers that log depend
 * on Main having reached that point.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Agent.Entity.SingleAppMode;
using VELVEREN.Win32.Utilities;
using EvviNo.Hub.Common;
using EvviNo.Hub.Device.Management.Providers;
using EvviNo.Hub.Logging;
using EvviNo.Hub.Win32Agent.DI;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using ProvisionJob = VELVEREN.Win32.Agent.Entity.ProvisionJob;

namespace VELVEREN.ProtectionAgent.PowershellExecutor
{
    public class Program
    {
        /// <summary>
        /// Stays null until Main resolves it from the container. The unhandled-exception handler
        /// guards with a null check, but ParseTimeoutOrDefault and ReadStdinWithTimeoutAsync use it
        /// directly, so they must only be called after it is assigned.
        /// </summary>
        private static ILogger<Program> logger = null;
        /// <summary>
        /// One instance is registered as the process cancellation provider, so services resolved
        /// from the container share the same source that Main cancels during shutdown.
        /// </summary>
        private static readonly CancellationWrapper CancellationWrapper = new CancellationWrapper();

        [STAThread]
        public static async Task Main(string[] args)
        {
            // handle the exceptions and log them
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

            // The registrations below use TryAdd, so a service type already registered by the
            // utilities call keeps its first registration instead of being replaced.
            var serviceCollection = new ServiceCollection();

            //Adding Win32 utilities
            serviceCollection.AddWin32UtilitiesCore();

            //Adding Cancellation Token
            serviceCollection.TryAddSingleton<IProcessCancellationProvider>(CancellationWrapper);

            //Agent Plugin
            serviceCollection.TryAddSingleton<IDeviceManagementProvider, DeviceManagementProvider>();

            //Adding Power Shell Command Executer
            serviceCollection.TryAddSingleton<IPowerShellCommandExecuter, PowerShellCommandExecuter>();

            //Adding Solution logger
            serviceCollection.ConfigureLogger();

            var serviceProvider = serviceCollection.BuildServiceProvider();
            try
            {
                // From here on every step may log; an exception thrown before this line does not
                // reach the catch below.
                logger = serviceProvider.GetService<ILoggerFactory>().CreateLogger<Program>();
                logger.LogAssemblyInfo();

                // setting the return code as no execution
                int returnCode = 0;
                // Set by whichever branch handles the request, so every later mode check is
                // skipped; it also keeps args[0] from being read when there are no arguments.
                bool shouldExit = false;
                try
                {
                    // The executer receives this id, and it appears in log lines so one run can be
                    // told apart from others.
                    int processId = Process.GetCurrentProcess().Id;

                    // Without arguments nothing is executed and the exit code is
                    // ProcessNotStarted, with no JSON written to the console.
                    if (args.Length == 0)
                    {
                        logger.LogWarning("Exiting PowerShell executor as no arguments passed");
                        // setting the return code for execution process failure
                        returnCode = (int)PowerShellCmdExecEnum.ProcessNotStarted;
                        shouldExit = true;
                    }

                    var powerShellCommandExecuter = serviceProvider.GetService<IPowerShellCommandExecuter>();

                    // Admin PowerShell with UI — the response is returned directly.
                    if (!shouldExit && args[0].Equals("ExecutePowershellAdminV2"))
                    {
                        // Expected layout: mode, encoded command, user SID, timeout in seconds.
                        // int.Parse throws on a non-numeric timeout, which lands in the outer
                        // catch and produces the ProcessNotStarted error response.
                        var uiResult = await powerShellCommandExecuter.ExecutePowershellScriptAdminWithUiAsync(
                            args[1], // already-encoded command, forwarded as-is
                            args[2], // userSid
                            processId,
                            int.Parse(args[3])); // timeout_sec
                        var uiResultJson = JsonConvert.SerializeObject(uiResult);
                        logger.LogInformation("PowerShell execution Result : {PowershellExecutionResult} {Id}", uiResultJson, processId);
                        // Unlike the other modes, the result is only logged, not written to the
                        // console, and the exit code comes from the result's ExitCode rather than
                        // its ExecutionStatus.
                        returnCode = uiResult.ExitCode;
                        shouldExit = true;
                    }

                    // Admin stdin variant: read script from this process's stdin and forward it
                    // via a named pipe to the inner executor.
                    if (!shouldExit && args[0].Equals("ExecutePowershellAdminStdin"))
                    {
                        // Expected layout: mode, inner executor path, timeout, user SID under
                        // which the inner executor runs.
                        var innerExecutorPath = args[1];
                        // A missing, non-numeric or non-positive value falls back to 300 seconds
                        // and is logged as a warning.
                        var adminTimeout = ParseTimeoutOrDefault(args[2], "ExecutePowershellAdminStdin");
                        var innerUserSid = args[3];

                        // Null when stdin stayed open past 30 seconds; the check below then
                        // reports it as an invalid payload.
                        var stdinContent = await ReadStdinWithTimeoutAsync();
                        var encodedCommand = stdinContent;

                        // Only the shape of the payload is checked here; it is not decoded, and it
                        // is forwarded over the pipe still in base64.
                        if (string.IsNullOrEmpty(encodedCommand) || !IsValidBase64String(encodedCommand))
                        {
                            logger.LogError("Invalid base64 payload from stdin for {Command}", "ExecutePowershellAdminStdin");
                            Console.WriteLine(JsonConvert.SerializeObject(new PowershellExecutionResponse
                            {
                                Errors = "Input is not a proper command",
                                ExecutionStatus = ProvisionJob.Conditions.ExecutionStatus.ProcessCommandLineInValid,
                                ExitCode = -1
                            }));
                            returnCode = (int)PowerShellCmdExecEnum.ProcessNotStarted;
                        }
                        else
                        {
                            // Create a named pipe and transfer the encoded command to
                            // the inner executor.
                            var pipeName = NamedPipeScriptTransport.CreatePipeName();

                            // Completed by the pipe writer once its server side exists.
                            // Asynchronous continuations keep the rest of Main from running inline
                            // on the writer's thread when the result is set.
                            var pipeReady = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
                            // The pipe timeout follows the admin timeout plus a margin.
                            var pipeCts = new CancellationTokenSource(TimeSpan.FromSeconds(adminTimeout + 60));
                            // The finally disposes the token source whichever way this block
                            // exits, including when awaiting pipeReady throws.
                            try
                            {
                                // Start pipe write BEFORE launching inner executor.
                                // This ensures the pipe server exists when the inner executor
                                // tries to connect.
                                var pipeWriteTask = Task.Run(async () =>
                                {
                                    try
                                    {
                                        // The write is given pipeReady, pipeCts.Token and the user
                                        // SID, so the pipe is set up before pipeReady is
                                        // signalled.
                                        await NamedPipeScriptTransport.WriteEncodedCommandAsync(
                                            pipeName, innerUserSid, encodedCommand, pipeReady, pipeCts.Token, logger).ConfigureAwait(false);
                                    }
                                    catch (OperationCanceledException oce)
                                    {
                                        // Turning cancellation into a cancelled pipeReady makes
                                        // the await below throw, so the outer catch writes an
                                        // error response instead of Main hanging. If pipeReady was
                                        // already completed, TrySetCanceled does nothing.
                                        logger.LogWarning(oce, "[ADMIN STDIN] Pipe connection timed out or was cancelled");
                                        pipeReady.TrySetCanceled();
                                    }
                                    catch (Exception pipeEx)
                                    {
                                        // Any other write failure is passed to pipeReady the same
                                        // way, so it is raised to Main if the inner executor has
                                        // not yet been launched.
                                        logger.LogError(pipeEx, "[ADMIN STDIN] Exception in pipe write task");
                                        pipeReady.TrySetException(pipeEx);
                                    }
                                });

                                // Wait for the pipe server to be ready before launching the inner executor.
                                await pipeReady.Task.ConfigureAwait(false);

                                // Launch inner executor with pipe name. It reads from the pipe and executes.
                                var innerArgs = $"\"{innerExecutorPath}\" {"ExecutePowershellPipe"} {pipeName} {adminTimeout}";

                                // The arguments are a quoted executor path, the pipe mode name,
                                // the generated pipe name and the timeout, which is the layout the
                                // pipe mode branch below reads.
                                logger.LogInformation("[ADMIN STDIN] Launching inner executor for pipe-based transfer");

                                // innerArgs is passed in the command position, so the admin call
                                // starts the inner executor for the given user instead of running
                                // a script directly.
                                var response = await powerShellCommandExecuter.ExecutePowershellScriptAdminAsync(
                                    innerArgs, innerUserSid, processId);

                                // Cancel the write task since inner executor is done
                                pipeCts.Cancel();
                                // By now the response is already in hand, so a failure or
                                // cancellation in the writer is only logged and does not change
                                // the result.
                                try
                                {
                                    await pipeWriteTask.ConfigureAwait(false);
                                }
                                catch (Exception writeEx)
                                {
                                    logger.LogWarning(writeEx, "[ADMIN STDIN] Pipe write task completed with error");
                                }

                                // Output the structured response
                                var responseJson = JsonConvert.SerializeObject(response);
                                // Unlike the V2 admin mode, the response is written to the console
                                // and the exit code comes from its ExecutionStatus.
                                logger.LogInformation("[ADMIN STDIN] Executor completed with status: {Status} for {Id}", response.ExecutionStatus, processId);
                                Console.WriteLine(responseJson);
                                returnCode = (int)response.ExecutionStatus;
                            }
                            finally
                            {
                                pipeCts.Dispose();
                            }
                        }
                        // Set after both the invalid-payload path and the success path, so no
                        // later mode runs.
                        shouldExit = true;
                    }

                    // Non-admin stdin variant: read script from stdin instead of args (command-line limit avoidance)
                    if (!shouldExit && args[0].Equals("ExecutePowershellStdin"))
                    {
                        // Reading the script from stdin keeps long scripts off the command line;
                        // the timeout is the only remaining argument, at args[1].
                        var stdinContent = await ReadStdinWithTimeoutAsync();

                        if (string.IsNullOrEmpty(stdinContent) || !IsValidBase64String(stdinContent))
                        {
                            logger.LogError("Invalid base64 payload from stdin for {Command}", "ExecutePowershellStdin");
                            Console.WriteLine(JsonConvert.SerializeObject(new PowershellExecutionResponse
                            {
                                Errors = "Input is not a proper command",
                                ExecutionStatus = ProvisionJob.Conditions.ExecutionStatus.ProcessCommandLineInValid,
                                ExitCode = -1
                            }));
                            returnCode = (int)PowerShellCmdExecEnum.ProcessNotStarted;
                        }
                        else
                        {
                            // Validated above, so this decode gets a string of the right length
                            // and alphabet; the bytes are read as UTF-8 script text.
                            var convertedString = System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(stdinContent));
                            // Parsed only after the payload is accepted, so a bad payload never
                            // logs a timeout warning.
                            var timeout = ParseTimeoutOrDefault(args[1], "ExecutePowershellStdin");

                            var response = await powerShellCommandExecuter.ExecutePowershellScriptAsync(convertedString, timeout, processId);
                            Console.WriteLine(JsonConvert.SerializeObject(response));
                            returnCode = (int)response.ExecutionStatus;
                            logger.LogInformation("PowerShell executor (stdin) exiting with status : {Status} for {Id}", response.ExecutionStatus.ToString(), processId);
                        }
                        shouldExit = true;
                    }

                    // Pipe-based executor — reads the encoded command from a named pipe
                    // that the admin stdin step writes to.
                    if (!shouldExit && args[0].Equals("ExecutePowershellPipe"))
                    {
                        // Expected layout: mode, pipe name, timeout, matching the inner arguments
                        // built by the admin stdin mode.
                        var pipeName = args[1];
                        // Stays null if the read throws, and the read failure then skips the
                        // validation step.
                        string? encodedCommand = null;
                        try
                        {
                            // Any exception from the pipe read is caught just below and reported
                            // as an error response, not left for the outer catch.
                            encodedCommand = await NamedPipeScriptTransport.ReadEncodedCommandAsync(pipeName, logger).ConfigureAwait(false);
                        }
                        catch (Exception pipeReadEx)
                        {
                            // Write an error response so the caller gets a proper error message.
                            logger.LogError(pipeReadEx, "Failed to read payload from named pipe for {Command}", "ExecutePowershellPipe");
                            // The exception message is included in Errors so the outer process
                            // relays the cause in its JSON output.
                            Console.WriteLine(JsonConvert.SerializeObject(new PowershellExecutionResponse
                            {
                                Errors = "Failed to read script from pipe: " + pipeReadEx.Message,
                                ExecutionStatus = ProvisionJob.Conditions.ExecutionStatus.ProcessCommandLineInValid,
                                ExitCode = -1
                            }));
                            returnCode = (int)PowerShellCmdExecEnum.ProcessNotStarted;
                            shouldExit = true;
                        }
                        // False only when the pipe read succeeded; the payload still goes through
                        // the same base64 check as the stdin modes.
                        if (!shouldExit)
                        {
                            if (string.IsNullOrEmpty(encodedCommand) || !IsValidBase64String(encodedCommand))
                            {
                                logger.LogError("Invalid base64 payload from pipe for {Command}", "ExecutePowershellPipe");
                                Console.WriteLine(JsonConvert.SerializeObject(new PowershellExecutionResponse
                                {
                                    Errors = "Input is not a proper command",
                                    ExecutionStatus = ProvisionJob.Conditions.ExecutionStatus.ProcessCommandLineInValid,
                                    ExitCode = -1
                                }));
                                returnCode = (int)PowerShellCmdExecEnum.ProcessNotStarted;
                            }
                            else
                            {
                                var convertedString = System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(encodedCommand));
                                var timeout = ParseTimeoutOrDefault(args[2], "ExecutePowershellPipe");
                                var response = await powerShellCommandExecuter.ExecutePowershellScriptAsync(convertedString, timeout, processId);
                                Console.WriteLine(JsonConvert.SerializeObject(response));
                                returnCode = (int)response.ExecutionStatus;
                                logger.LogInformation("PowerShell executor (pipe) exiting with status : {Status} for {Id}", response.ExecutionStatus.ToString(), processId);
                            }
                        }
                        // Set again here so the success path and the invalid-payload path also end
                        // the dispatch.
                        shouldExit = true;
                    }

                    // Admin execution
                    if (!shouldExit && args[0].Equals("ExecutePowershellAdmin"))
                    {
                        // Expected layout: mode, command, user SID. The command is passed as-is,
                        // with no base64 check, no decoding and no timeout argument.
                        var response = await powerShellCommandExecuter.ExecutePowershellScriptAdminAsync(args[1], args[2], processId);
                        Console.WriteLine(JsonConvert.SerializeObject(response));
                        returnCode = (int)response.ExecutionStatus;
                        logger.LogInformation("PowerShell executor admin exiting with code : {ReturnCode} for {Id}", returnCode, processId);
                        shouldExit = true;
                    }

                    // Normal execution
                    if (!shouldExit && args[0].Equals("ExecutePowershell"))
                    {
                        // Expected layout: mode, base64 script, timeout; the whole script travels
                        // on the command line.
                        if (!IsValidBase64String(args[1]))
                        {
                            logger.LogError("Invalid base64 payload from args for {Command}", "ExecutePowershell");
                            Console.WriteLine(JsonConvert.SerializeObject(new PowershellExecutionResponse
                            {
                                Errors = "Input is not a proper command",
                                ExecutionStatus = ProvisionJob.Conditions.ExecutionStatus.ProcessCommandLineInValid,
                                ExitCode = -1
                            }));
                            returnCode = (int)PowerShellCmdExecEnum.ProcessNotStarted;
                        }
                        else
                        {
                            var convertedString = System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(args[1]));
                            var timeout = ParseTimeoutOrDefault(args[2], "ExecutePowershell");

                            var response = await powerShellCommandExecuter.ExecutePowershellScriptAsync(convertedString, timeout, processId);
                            Console.WriteLine(JsonConvert.SerializeObject(response));
                            returnCode = (int)response.ExecutionStatus;
                            logger.LogInformation("PowerShell executor exiting with status : {Status} for {Id}", response.ExecutionStatus.ToString(), processId);
                        }
                        shouldExit = true;
                    }

                    if (!shouldExit)
                    {
                        // Normal execution
                        var cmdExecutionStatus = powerShellCommandExecuter.ProcessPowershellCommand(args);
                        logger.LogInformation("PowerShell executor exiting with code : {cmdExecutionStatus}", (int)cmdExecutionStatus);
                        returnCode = (int)cmdExecutionStatus;
                    }
                }
                catch (Exception e)
                {
                    // Reached by exceptions from any branch, such as a failed int.Parse or a
                    // faulted or cancelled pipeReady. The caller still gets a JSON response
                    // carrying the exception message.
                    logger.LogError(e, "Failed to run PowerShell executor");

                    Console.WriteLine(JsonConvert.SerializeObject(new PowershellExecutionResponse
                    {
                        Errors = e.Message,
                        ExecutionStatus = ProvisionJob.Conditions.ExecutionStatus.ProcessCommandLineInValid,
                        ExitCode = -1
                    }));

                    logger.LogInformation("PowerShell executor exiting with code : {exitCode}", (int)PowerShellCmdExecEnum.ProcessNotStarted);
                    // setting the return code for the execution process failure
                    returnCode = (int)PowerShellCmdExecEnum.ProcessNotStarted;
                }
                finally
                {
                    try
                    {
                        // Cancelling the shared source signals services that hold it that the run
                        // is over. Serilog is then flushed so buffered events are written before
                        // Environment.Exit ends the process; failures here are ignored so the exit
                        // code is still returned.
                        CancellationWrapper.CancellationSource.Cancel();
                        Serilog.Log.CloseAndFlush();
                    }
                    catch (Exception)
                    {
                        // Do nothing if we fail to close Logger
                    }
                }

                // exiting with the process code
                Environment.Exit(returnCode);
            }
            finally
            {
                if (serviceProvider is not null)
                {
                    await serviceProvider.DisposeAsync();
                }
            }
        }

        /// <summary>
        /// Checks if the base64String is a valid base 64 string or not.
        /// </summary>
        /// <param name="str">The string that should be checked.</param>
        /// <returns>true if its a valid else false.</returns>
        public static bool IsValidBase64String(string str)
        {
            // Null or empty strings are rejected before trimming, so a null input never reaches
            // Trim.
            if (String.IsNullOrEmpty(str))
                return false;
            else
                str = str.Trim();
            // The trimmed text must have a length that is a multiple of four and contain only
            // letters, digits, '+' and '/', followed by at most three '='. For example "QUJD"
            // passes, while "QUJ" fails on length and "QU-D" fails on the character set.
            return (str.Length % 4 == 0) && Regex.IsMatch(str, @"^[a-zA-Z0-9\+/]*={0,3}$");
        }

        static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // ExceptionObject is not always an Exception, so the cast may give null and the
            // message is then logged as null.
            var ex = e.ExceptionObject as Exception;
            logger?.LogCritical("CurrentDomain_UnhandledException -- {Message}", ex?.Message);
        }

        /// <summary>
        /// Parses a timeout argument string into an integer, returning the default
        /// (300 seconds) if the value is missing, non-integer, or non-positive.
        /// </summary>
        /// <param name="timeoutArg">The raw timeout string from command-line args.</param>
        /// <param name="commandName">The command name for logging.</param>
        /// <returns>A positive timeout in seconds.</returns>
        private static int ParseTimeoutOrDefault(string timeoutArg, string commandName)
        {
            // TryParse returns false for null, empty or non-numeric text. For example "120" gives
            // 120, while "0", "-5" and "abc" all log a warning and give 300.
            if (int.TryParse(timeoutArg, out int timeout) && timeout > 0)
            {
                return timeout;
            }
            logger.LogWarning("Invalid or non-positive timeout value '{TimeoutArg}' for command {CommandName}. Falling back to default: {DefaultTimeoutSeconds}",
                timeoutArg, commandName, 300);
            return 300;
        }

        /// <summary>
        /// Reads stdin to completion with a 30-second safety timeout.
        /// </summary>
        /// <returns>The stdin content, or null if the read timed out.</returns>
        private static async Task<string?> ReadStdinWithTimeoutAsync()
        {
            // ReadToEndAsync finishes only when the writer closes stdin, so a caller that never
            // closes it would block without the timeout race below.
            var stdinReadTask = Console.In.ReadToEndAsync();
            var timeoutTask = Task.Delay(TimeSpan.FromSeconds(30));
            // WhenAny returns whichever task finishes first. If the delay wins, the read is left
            // running and null is returned, which every caller treats as an invalid payload.
            var completedTask = await Task.WhenAny(stdinReadTask, timeoutTask).ConfigureAwait(false);
            if (completedTask == timeoutTask)
            {
                logger.LogError("Stdin read timed out after {TimeoutSeconds}s", 30);
                return null;
            }
            return await stdinReadTask.ConfigureAwait(false);
        }
    }
}
