namespace LanvaRen.UEM.SyncML.Generator.Interfaces
{
    /// <summary>
    /// Simple provider for generating payload for os update samples
    /// </summary>
    public interface IOsUpdateSamplePayloadGenerator
    {
        /// <summary>
        /// Builds a sample payload under the given transaction identifier.
        /// </summary>
        string GeneratePayload(string transactionIdentifier);
    }
}
