namespace Core.Model
{
    /// <summary>
    /// Stored by ordinal, so the order must stay as it is.
    /// </summary>
    public enum BitLockerRecoveryKeyRotationStatus
    {
        FirstEscrowPending,
        SecondEscrowPending,
        Complete
    }
}
