namespace VELVEREN.Win32.Agent.Entity.ProvisionJob
{
    public enum RelayServerDownloadProtocol
    {
        Unknown = 0,
        Ftp = 1,
        Ftps = 2,
        Https = 4,
        HTTP = 5,
        // Names the callers use for the members above.
        unknown = Unknown,
        ftp = Ftp,
        ftps = Ftps,
        https = Https,
    }
}
