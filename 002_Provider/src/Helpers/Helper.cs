/*
 * Holds one shared, process-wide semaphore that admits a single holder at a time.
 */
using System.Threading;

namespace Provider.Helpers
{
    public class Helper
    {
        public static SemaphoreSlim AgentDatabaseSemaphore { get; set; } = new SemaphoreSlim(1, 1);
    }
}
