namespace EvviNo.Hub.Win32Agent.DSM.DI
{
    using System.IO;
    using LanvaRen.UEM.Messaging.PersistentQueueLiteDB;
    using VELVEREN.Win32.Utilities.GenericHelper;
    using EvviNo.Hub.Win32Agent.Common.Util;

    /// <summary>
    /// Class to provide the configuration for the persistent queue lite DB.
    /// </summary>
    public class ConfigurePersistentQueueLiteDB : IConfigurePersistentQueueLiteDb
    {
        private readonly IHelper helper;

        /// <summary>
        /// Initializes a new instance of the <see cref="ConfigurePersistentQueueLiteDB"/> class.
        /// </summary>
        /// <param name="helper">The helper.</param>
        public ConfigurePersistentQueueLiteDB(IHelper helper)
        {
            Enforce.NotNull(helper, nameof(helper));
            this.helper = helper;
        }

        /// <summary>
        /// Gets the database path.
        /// </summary>
        /// <returns>The database path.</returns>
        public string GetDbPath()
        {
            var pathToMessagingStorage = Path.Combine(this.helper.AgentBinaryPath, "Messaging");
            return Path.Combine(pathToMessagingStorage, "UEM.PersistentQueue.Data.litedb");
        }

        /// <summary>
        /// Gets the database password.
        /// </summary>
        /// <returns>The database password.</returns>
        public string GetDbPassword()
        {
            return this.helper.GetDecryptedDatabaseKey();
        }
    }
}
