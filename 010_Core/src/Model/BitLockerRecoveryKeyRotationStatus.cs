namespace Core.Model
{
    /// <summary>
    /// Stored by ordinal, so the order must stay as it is.
    /// </summary>
    public enum BitLockerRecoveryKeyRotationStatus
    {
        FirstEscrowPending,
        SecondEscrowPending,
        Complete,

        // Named by the key rotation callers (075); numbered after the highest value.
        Active,

        NewKeyAdded,

        Removed
    }
}
