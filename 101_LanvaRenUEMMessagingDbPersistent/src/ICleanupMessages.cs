/*
 * Declares a single parameterless Clean operation; the implementation decides what is removed and
 * when.
 */
namespace LanvaRen.UEM.Messaging.DbPersistentQueue
{
    public interface ICleanupMessages
    {
        void Clean();
    }
}
