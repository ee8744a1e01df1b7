/*
 * Returns a new GUID on every read, so a value must be stored to be reused.
 */
using LanvaRen.UEM.SyncML.Generator.Interfaces;
using System;

namespace LanvaRen.UEM.SyncML.Generator.Implementations
{
    public class TransactionProvider : ITransactionProvider
    {
        public string GetTransactionIdentifier { get => Guid.NewGuid().ToString(); }
    }
}
