namespace EvviNo.Hub.DeviceManagementResources.Entities
{
    /// <summary>
    /// Outcome of queueing one OS update for approval.
    /// </summary>
    public enum OsUpdateApprovalValidationStatusCode
    {
        OsUpdateQueueForApproval,
        OsUpdateQueueForApprovalFailed
    }
}
