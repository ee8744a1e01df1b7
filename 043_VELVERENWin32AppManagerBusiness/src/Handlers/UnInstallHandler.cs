namespace VELVEREN.Win32.AppManagerBusiness.Handlers
{
    using System;

    using System.Threading.Tasks;

    using VELVEREN.Win32.AppManagerBusiness.Properties;
    using VELVEREN.Win32.AppManagerBusiness.ProvisionEntity;
    using VELVEREN.Win32.ProjectResources;
    using VELVEREN.Win32.Utilities.GenericHelper;

    using Microsoft.Extensions.Logging;

    /// <summary>
    /// UnInstallHandler.
    /// </summary>
    /// <seealso cref="VELVEREN.Win32.AppManagerBusiness.Handlers.IProvisionHandler" />
    public class UnInstallHandler : IProvisionHandler
    {
        private readonly IHelper helper;
        private readonly ILogger<UnInstallHandler> logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="UnInstallHandler"/> class.
        /// </summary>
        /// <param name="helper">The helper.</param>
        /// <param name="logger">The logger.</param>
        public UnInstallHandler(IHelper helper, ILogger<UnInstallHandler> logger)
        {
            this.helper = helper;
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
                // A cast to the wrong entity type throws and is reported through the catch; a null
                // entity gets the parse-error description.
                var unInstallEntity = (UnInstallEntity)baseProvisionEntity;
                if (unInstallEntity == null)
                {
                    processResponse.Description = "json parsing error!";
                    return Task.FromResult(processResponse);
                }

                // Any exception from the uninstall becomes a failed response with the localized
                // command name and the message; it is not rethrown.
                this.helper.UninstallProgram(unInstallEntity.Name);
                // Success means only that UninstallProgram returned without throwing.
                processResponse.Success = true;
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Unable to process Uninstall command.");
                processResponse.Description = RM.GetString(nameof(Resources.UninstallCommand)) + " : " + ex.Message;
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
