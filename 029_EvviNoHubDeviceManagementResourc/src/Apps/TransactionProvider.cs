namespace EvviNo.Hub.DeviceManagementResources.Apps
{
    using LanvaRen.UEM.SyncML.Generator.Interfaces;
    using System;

    /// <inheritdoc />
    public class TransactionProvider : ITransactionProvider
    {
        /// <inheritdoc />
        public string GetTransactionIdentifier => Guid.NewGuid().ToString("B");
    }
}
