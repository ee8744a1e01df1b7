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
        VersionNotPresentWithBundleId
    }
}
