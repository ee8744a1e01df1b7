namespace VELVEREN.Win32.Utilities.Batching
{
    using System.Threading.Tasks;

    public interface IBatcher<in T>
    {
        /// <summary>
        /// Add the item in the batch queue.
        /// </summary>
        /// <param name="batchIdentifier">The identifier of the item</param>
        /// <returns>Return the <c>Task</c></returns>
        Task AddToBatchAsync(T batchIdentifier);
    }
}
