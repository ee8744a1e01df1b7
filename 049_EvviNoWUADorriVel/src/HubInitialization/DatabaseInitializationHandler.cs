/*
 * Prepares the two agent databases by calling the setup helper once with the DbFilePath and once
 * with the HubDbFilePath from IHelper, passing the same second argument both times. The order is
 * fixed, and an exception from the first call prevents the second.
 */
using VELVEREN.Win32.Utilities.GenericHelper;
using Microsoft.Extensions.Logging;
using Storage.LiteDB.DatabaseHelper;

namespace EvviNo.WUA.DorriVel.HubInitialization
{
    public class DatabaseInitializationHandler : IDatabaseInitializationHandler
    {
        private readonly IDatabaseSetupHelper databaseSetupHelper;
        private readonly IHelper helper;
        private readonly ILogger logger;

        public DatabaseInitializationHandler(
            IDatabaseSetupHelper databaseSetupHelper,
            IHelper helper,
            ILogger<DatabaseInitializationHandler> logger)
        {
            this.databaseSetupHelper = databaseSetupHelper;
            this.helper = helper;
            this.logger = logger;
        }

        public void SetupAgentDatabase()
        {
            this.logger.LogInformation("Setting Up Databases.");
            this.databaseSetupHelper.SetupDatabase(helper.DbFilePath, "awsecureV2");
            this.databaseSetupHelper.SetupDatabase(helper.HubDbFilePath, "awsecureV2");
        }
    }
}
