#nullable disable
namespace LanvaRen.UEM.Messaging.PersistentQueueLiteDB
{
    /// <summary>
    /// Configure libraries dependency for DI extension methods
    /// </summary>
    public interface IConfigurePersistentQueueLiteDb
    {
        /// <summary>
        /// Absolute Path to DB
        /// </summary>
        string GetDbPath();

        /// <summary>
        /// Password for Database
        /// </summary>
        string GetDbPassword();
    }
}
