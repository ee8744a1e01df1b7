namespace VELVEREN.Win32.Agent.Entity.AppMetadata
{
    public enum AppStatus
    {
        Success,
        Failed,
        AppNotFound,
        AppBlocked,
        AppNotAssigned,
        AppNotResolvedFromAccessToken,
        VersionNotPresentWithBundleId,
        Complete,
        DeploymentInProgress,
        Null,
        Pending,
        Starting,
        // Names the callers use for the members above.
        Fail = Failed,
    }
}
