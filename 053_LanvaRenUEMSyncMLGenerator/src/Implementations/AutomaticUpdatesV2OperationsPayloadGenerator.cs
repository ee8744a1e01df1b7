/*
 * Builds one SyncML payload for pausing, resuming or rolling back a Windows update category. All
 * three command variants are formatted up front from the same transaction id and update type. The
 * operation name then picks which one, or which combination, is returned.
 */
using LanvaRen.UEM.SyncML.Generator.Interfaces;
using LanvaRen.UEM.SyncML.Generator.SyncML;
using System;

namespace LanvaRen.UEM.SyncML.Generator.Implementations
{
    /// <summary>
    /// Generate Pause|Resume|Rollback Driver|Cumulative Updates payload.
    /// </summary>
    public class AutomaticUpdatesV2OperationsPayloadGenerator : IAutomaticUpdatesV2OperationsPayloadGenerator
    {
        private readonly ITransactionProvider transactionProvider;

        public AutomaticUpdatesV2OperationsPayloadGenerator(ITransactionProvider transactionProvider = null)
        {
            // A missing provider is replaced with a new TransactionProvider, so GeneratePayload
            // has an identifier to fall back to.
            this.transactionProvider = transactionProvider ?? new TransactionProvider();
        }

        /// <summary>
        /// Generate Pause|Resume|Rollback Driver|Cumulative Updates payload.
        /// </summary>
        /// <param name="transactionId"></param>
        /// <param name="updateType"></param>
        /// <param name="operation"></param>
        public string GeneratePayload(string transactionId, string updateType, string operation)
        {
            // A null, empty or whitespace-only transactionId falls back to the provider's
            // identifier.
            var transactionIdentifier = string.IsNullOrWhiteSpace(transactionId) ? transactionProvider.GetTransactionIdentifier : transactionId;
            // The pause command carries today's local date in year-month-day form.
            var pauseUpdate = string.Format(SyncMLTemplate.CommandToPauseUpdate, transactionIdentifier, updateType, DateTime.Today.ToString("yyyy-MM-dd"));
            var resumeUpdate = string.Format(SyncMLTemplate.CommandToResumeUpdate, transactionIdentifier, updateType);
            // Rollback appends "Update" to the type, so "Driver" becomes "DriverUpdate"; pause and
            // resume use the type unchanged.
            var rollbackUpdate = string.Format(SyncMLTemplate.CommandToRollbackUpdate, transactionIdentifier, updateType + "Update");

            // Matching ignores case after lower-casing with the current culture, and a null
            // operation throws here.
            switch (operation.ToLower())
            {
                case "pause":
                    return pauseUpdate;
                case "resume":
                    return resumeUpdate;
                case "rollback":
                    // Rollback returns the pause command followed by the rollback command in one
                    // string.
                    return pauseUpdate + rollbackUpdate;
                default:                
                    // Unrecognised operations yield an empty payload rather than an error.
                    return string.Empty;
            }
        }
    }
}
