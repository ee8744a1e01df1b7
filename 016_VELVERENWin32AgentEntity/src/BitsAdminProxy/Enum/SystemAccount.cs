namespace VELVEREN.Win32.Agent.Entity.BitsAdminProxy.Enum
{
    /// <summary>
    /// Account to be used for BITS transfer.
    /// </summary>
    public enum SystemAccount
    {
        /// <summary>
        /// Use the local system account.
        /// </summary>
        LocalSystem = 1,
        // Names the callers use for the members above.
        System = LocalSystem,
    }
}
