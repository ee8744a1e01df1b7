/*
 * Handles a warm-boot command in one of two ways. When the entity asks for an immediate restart,
 * it builds a start request for the system directory's shutdown tool with restart arguments and
 * launches it through the process wrapper. Otherwise it only reports success with NeedsRestart
 * set, so the decision to restart is left to whoever reads the response. Any exception becomes a
 * failed response whose description combines the localized command name with the exception
 * message.
 */
namespace VELVEREN.Win32.AppManagerBusiness.Handlers
{
    using System;

    using System.Diagnostics;
    using System.IO;
    using System.Threading.Tasks;

    using VELVEREN.Win32.AppManagerBusiness.Properties;
    using VELVEREN.Win32.AppManagerBusiness.ProvisionEntity;
    using VELVEREN.Win32.ProjectResources;
    using VELVEREN.Win32.Utilities.GenericHelper;
    using VELVEREN.Win32.Utilities.ProcessStartHelper;

    using Microsoft.Extensions.Logging;

    /// <summary>
    /// WarmBootHandler.
    /// </summary>
    /// <seealso cref="VELVEREN.Win32.AppManagerBusiness.Handlers.IProvisionHandler" />
    public class WarmBootHandler : IProvisionHandler
    {
        private readonly IAwProcess awProcess;
        private readonly ILogger<WarmBootHandler> logger;
        private readonly IHelper helper;

        /// <summary>
        /// Initializes a new instance of the <see cref="WarmBootHandler"/> class.
        /// </summary>
        /// <param name="awProcess">Process helper.</param>
        /// <param name="helper">Helper.</param>
        /// <param name="logger">The logger.</param>
        public WarmBootHandler(IAwProcess awProcess, IHelper helper, ILogger<WarmBootHandler> logger)
        {
            this.awProcess = awProcess;
            this.logger = logger;
            this.helper = helper;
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
                var entity = (WarmBootEntity)baseProvisionEntity;
                // A null entity and a RestartNow of false are treated alike: both report success
                // and ask for a later restart. An entity of another type makes the cast throw, and
                // the catch below handles it.
                if (entity == null || !entity.RestartNow)
                {
                    processResponse.Success = true;
                    processResponse.NeedsRestart = true;
                    return Task.FromResult(processResponse);
                }

                // The executable path is built from the system directory returned by the helper.
                // The arguments ask shutdown for a restart ("/r") with a zero-second delay ("/t
                // 0").
                var processStartInfo = new ProcessStartInfo
                {
                    FileName = Path.Combine(this.helper.GetSystemDirectoryPath(), "shutdown"),
                    Arguments = "/r /t 0"
                };

                // The value that Start returns is not checked, so Success below is set even if the
                // start did not happen; only an exception leads to a failed response.
                this.awProcess.Start(processStartInfo);

                processResponse.Success = true;
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Error occurred while warm booting the device.");
                // A failure leaves Success false and NeedsRestart unset, and records the localized
                // command name together with the exception message.
                processResponse.Description = RM.GetString(nameof(Resources.WarmBootCommand)) + " : " + ex.Message;
            }

            return Task.FromResult(processResponse);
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
