/*
 * Pairs a rejected request item with the reason it failed. The message is required; the item
 * itself may be null.
 */
namespace LanvaRen.UEM.DesiredStateManagement.Result
{
    using System;

    public class BulkResponseFault<T>
    {
        public BulkResponseFault(T requestItem, string message)
        {
            this.RequestItem = requestItem;
            this.Message = message ?? throw new ArgumentNullException(nameof(message));
        }

        public T RequestItem { get; }
        public string Message { get; }
    }
}
