using System.Collections.Generic;

namespace EvviNo.IntelligentHub.App.Logic.Migration
{
    /// <summary>
    /// Migration handler provider decides the order in which migration should be executed.
    /// </summary>
    public interface IMigrationHandlerProvider
    {
        /// <summary>
        /// Gets list of Migration handlers
        /// </summary>
        List<IMigrationHandler> GetMigrationHandlers();
    }
}
