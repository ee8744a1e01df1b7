/*
 * Supplies command ids; SfdSyncMLGenerator falls back to TransactionProvider without one.
 */
namespace LanvaRen.UEM.SyncML.Generator.Interfaces
{
    public interface ITransactionProvider
    {
        string GetTransactionIdentifier { get; }
    }
}
