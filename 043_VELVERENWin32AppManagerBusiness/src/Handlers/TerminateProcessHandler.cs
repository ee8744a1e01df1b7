// Terminate process handler
namespace VELVEREN.Win32.AppManagerBusiness.Handlers
{
    using System;

    using System.Diagnostics;
    using System.Threading.Tasks;

    using VELVEREN.Win32.AppManagerBusiness.Properties;
    using VELVEREN.Win32.AppManagerBusiness.ProvisionEntity;
    using VELVEREN.Win32.ProjectResources;
    using VELVEREN.Win32.Utilities.GenericHelper;
    using VELVEREN.Win32.Utilities.Platforms.Windows.Wrapper.Implementation;
    using VELVEREN.Win32.Utilities.ProcessStartHelper;

    using Microsoft.Extensions.Logging;

    /// <summary>
    /// TerminateProcessHandler.
    /// </summary>
    /// <seealso cref="VELVEREN.Win32.AppManagerBusiness.Handlers.IProvisionHandler" />
    public class TerminateProcessHandler : IProvisionHandler
    {
        /// <summary>
        /// Supplies the token of the logged-in user, under whose identity the process lookup and
        /// kills run.
        /// </summary>
        private readonly IHelper helper;
        private readonly IAwProcess awProcess;
        private readonly ILogger<TerminateProcessHandler> logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="TerminateProcessHandler"/> class.
        /// </summary>
        /// <param name="helper">The helper.</param>
        /// <param name="awProcess">Process helper.</param>
        /// <param name="logger">The logger.</param>
        public TerminateProcessHandler(IHelper helper, IAwProcess awProcess, ILogger<TerminateProcessHandler> logger)
        {
            // The dependencies are stored without null checks; a null helper or process wrapper
            // only shows up as an exception inside ProcessCommandAsync.
            this.helper = helper;
            this.awProcess = awProcess;
            this.logger = logger;
        }

        /// <summary>
        /// Processes the command asynchronous.
        /// </summary>
        /// <param name="baseProvisionEntity">The base provision entity.</param>
        /// <returns>Task.</returns>
        public Task<ProcessResponse> ProcessCommandAsync(BaseProvisionEntity baseProvisionEntity)
        {
            var processResponse = new ProcessResponse();
            try
            {
                // An entity of another type makes the cast throw, and the catch below handles it;
                // a null entity casts to null and is handled just after.
                var terminateEntity = (TerminateEntity)baseProvisionEntity;
                if (terminateEntity == null)
                {
                    processResponse.Description = "json parsing error!";
                    return Task.FromResult(processResponse);
                }

                // Success is reported whenever no exception occurs, including when no process
                // matched the name and nothing was killed.
                this.TerminateProcessByName(terminateEntity.ProcessName);
                processResponse.Success = true;
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Unable to process Terminate command.");
                // The failure description joins the localized command name and the exception
                // message.
                processResponse.Description = RM.GetString(nameof(Resources.TerminateCommand)) + " : " + ex.Message;
            }

            return Task.FromResult(processResponse);
        }

        private void TerminateProcessByName(string processName)
        {
            try
            {
                // The user's token is disposed when this block ends; impersonation starts before
                // the lookup, so processes are found and killed as that user.
                using (var userToken = this.helper.GetLoggedInUserToken())
                {
                    CreateProcessAsUserWrapper.ImpersonateLoggedOnUser(userToken);
                    Process[] processes = this.awProcess.GetProcessesByName(processName, true);
                    if (processes.Length == 0)
                    {
                        // If nothing matches, the text after the last dot is dropped and the
                        // lookup is retried, so "app.exe" is retried as "app". A name with no dot,
                        // or whose only dot is at index 0, gets no retry.
                        int TerminateEnvoys_GUID_suffix = processName.LastIndexOf(".");
                        if (TerminateEnvoys_GUID_suffix > 0)
                        {
                            string processNamewithoutSuffix = processName.Substring(0, TerminateEnvoys_GUID_suffix);
                            processes = this.awProcess.GetProcessesByName(processNamewithoutSuffix, true);
                        }
                    }

                    this.logger.LogDebug("No of process found : {length} Process Name : {name}", processes.Length, processName);
                    try
                    {
                        // If one Kill throws, the remaining processes are not killed, but the
                        // finally block still disposes every Process object that was found.
                        foreach (var process in processes)
                        {
                            process.Kill();
                        }
                    }
                    finally
                    {
                        foreach (var process in processes)
                        {
                            process.Dispose();
                        }
                    }
                }
            }
            finally
            {
                // Reverting runs even if getting the token or impersonating threw, so the thread
                // does not keep the user's identity afterwards.
                CreateProcessAsUserWrapper.RevertToSelf();
            }
        }

        /// <summary>
        /// Gets the resource manager.
        /// </summary>
        /// <value>
        /// The resource manager.
        /// </value>
        public static GlobalizationResource RM { get; } = new GlobalizationResource();
    }
}
