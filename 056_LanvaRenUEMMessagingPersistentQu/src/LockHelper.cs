/*
 * Holds one single-slot semaphore that the message classes hold around each database access.
 */
using System.Threading;

namespace LanvaRen.UEM.Messaging.PersistentQueueLiteDB
{
    public class LockHelper
    {
        public SemaphoreSlim DatabaseHandle { get; } = new SemaphoreSlim(1, 1);
    }
}
