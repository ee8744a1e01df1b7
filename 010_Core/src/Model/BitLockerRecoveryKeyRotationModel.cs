using LiteDB;
using System;

namespace Core.Model
{
    /// <summary>
    /// One recovery key rotation attempt, keyed by the new protector so each new key gets one row.
    /// </summary>
    public class BitLockerRecoveryKeyRotationModel
    {
        /// <summary>
        /// The protector that was replaced; it is not unique, since one protector may be rotated
        /// more than once.
        /// </summary>
        public string UsedProtectorId { get; set; }
        [BsonId]
        public string NewProtectorId { get; set; }
        // Time when the attempt was made to rotate recovery key.
        public DateTimeOffset EventLogTime { get; set; }
        // Escrow status of the attempt.
        public BitLockerRecoveryKeyRotationStatus EscrowStatus { get; set; }
        // Time when this row last updated.
        public DateTimeOffset LastUpdatedAt { get; set; }
    }
}
