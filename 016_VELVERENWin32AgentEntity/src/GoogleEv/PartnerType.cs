namespace VELVEREN.Win32.Agent.Entity.GoogleEv
{
    /// <summary>
    /// This enum is used to determine which EV partner's device resolution strategy should be used to identify Device.
    /// </summary>
    public enum PartnerType
    {
        Google = 1,

        Microsoft
    }
}
