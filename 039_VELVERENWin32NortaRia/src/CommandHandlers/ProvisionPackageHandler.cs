/*
 * Handles a command by starting the application manager executable from helper.GetAppManagerPath
 * in the background, with the argument "hidden", no window and redirected standard streams. The
 * handler neither waits for the process nor reads from it. ProcessCommandAsync returns SUCCESS
 * once the start call returns, whatever it reported, and only an exception yields a result without
 * SUCCESS.
 */
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;
using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.Utilities.ProcessStartHelper;
using Microsoft.Extensions.Logging;
using System;
using System.Diagnostics;
using System.Threading.Tasks;

namespace VELVEREN.Win32.NortaRia.CommandHandlers
{
    public class ProvisionPackageHandler : ICommandHandler
    {
        private readonly IHelper helper;
        private readonly IAwProcess awProcess;
        private readonly ILogger<ProvisionPackageHandler> logger;

        public ProvisionPackageHandler(IHelper helper, IAwProcess awProcess, ILogger<ProvisionPackageHandler> logger)
        {
            this.helper = helper;
            this.awProcess = awProcess;
            this.logger = logger;
        }

        public Task<ExecutionResult> ProcessCommandAsync(ProcessCommandEntity commandDetails)
        {
            try
            {
                ExecuteApplicationManagerInBackGround();
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Exception");
                return Task.FromResult(new ExecutionResult());
            }

            return Task.FromResult(new ExecutionResult { ExecutionStatus = ExecutionStatus.SUCCESS });
        }

        private void ExecuteApplicationManagerInBackGround()
        {
            logger.LogDebug("Executing Application Manager in BackGround.");

            // UseShellExecute must be false for the standard streams to be redirected.
            var startInfo = new ProcessStartInfo
            {
                FileName = helper.GetAppManagerPath(),
                UseShellExecute = false,
                CreateNoWindow = true,
                WindowStyle = ProcessWindowStyle.Hidden,
                RedirectStandardError = true,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                Arguments = "hidden"
            };

            // A false result from Start is neither logged nor reported; only a successful start is
            // logged.
            if (awProcess.Start(startInfo))
            {
                logger.LogDebug("ApplicationManagerWin32 has been triggered successfully.");
            }
        }
    }
}
