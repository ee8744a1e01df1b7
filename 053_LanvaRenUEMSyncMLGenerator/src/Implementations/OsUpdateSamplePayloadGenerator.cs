using LanvaRen.UEM.SyncML.Generator.Interfaces;
using LanvaRen.UEM.SyncML.Generator.SyncML;
using System;

namespace LanvaRen.UEM.SyncML.Generator.Implementations
{
    /// <summary>
    /// Generate Windows OS Update Sample XML payload.
    /// </summary>
    public class OsUpdateSamplePayloadGenerator : IOsUpdateSamplePayloadGenerator
    {
        // Placeholders defined in the OS Update Sample (CommandToGetOsUpdateSample property).
        private const string TransactionId = "TransactionId";
        /// <summary>
        /// Used only when the caller passes no transaction id.
        /// </summary>
        private readonly ITransactionProvider transactionProvider;

        /// <summary>
        /// OsUpdateSamplePayloadGenerator constructor.
        /// Note: From Windows side, there is a uuid format limit for transactionIdentifier.
        /// MDM push command to device fails if transactionIdentifier not follow  uuid pattern.
        /// - XXXXXXXX-XXXX-XXXX-XXXX-XXXXXXXXXXXX.LanvaRenQueryUpdates2x86
        /// </summary>
        /// <param name="transactionProvider"></param>
        public OsUpdateSamplePayloadGenerator(ITransactionProvider transactionProvider)
        {
            this.transactionProvider = transactionProvider;
        }

        public string GeneratePayload(string transactionIdentifier)
        {
            // A blank id falls back to a generated one. Per the constructor note, the device
            // rejects ids that do not follow the uuid pattern.
            var transactionId = string.IsNullOrWhiteSpace(transactionIdentifier) ? transactionProvider.GetTransactionIdentifier : transactionIdentifier;
            // Replaces every occurrence of the literal text "TransactionId" in the template, not
            // just a delimited placeholder.
            return SyncMLTemplate.CommandToGetOsUpdateSample.Replace(
                TransactionId, transactionId);
        }
    }
}
