using System.Threading.Tasks;

namespace EvviNo.IntelligentHub.App.Logic.Migration
{
    /// <summary>
    /// Migration Handler.
    /// </summary>
    public interface IMigrationHandler
    {
        /// <summary>
        ///  Order in which the particular migration has to be executed.
        ///  Migration wrt this sequence will be stored in database.
        /// </summary>
        int SequenceOfMigration { get; }

        /// <summary>
        ///  Executes the migration.
        /// </summary>
        Task<bool> Migrate();
    }
}
