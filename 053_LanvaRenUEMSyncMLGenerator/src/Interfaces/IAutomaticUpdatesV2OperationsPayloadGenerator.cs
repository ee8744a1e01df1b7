/*
 * Builds a payload string from a transaction id, update type and operation.
 */
namespace LanvaRen.UEM.SyncML.Generator.Interfaces
{
    public interface IAutomaticUpdatesV2OperationsPayloadGenerator
    {
        string GeneratePayload(string transactionId, string updateType, string operation);
    }
}
