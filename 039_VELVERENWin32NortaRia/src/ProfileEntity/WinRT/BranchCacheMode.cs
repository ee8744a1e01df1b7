namespace VELVEREN.Win32.NortaRia.ProfileEntity.WinRT
{
    /// <summary>
    /// BranchCache Mode enums
    /// </summary>
    public enum BranchCacheMode
    {
        /// <summary>
        /// Disabled
        /// </summary>
        Disabled,

        /// <summary>
        /// Distributed. Content is shared on a peer-to-peer basis.
        /// </summary>
        Distributed,

        /// <summary>
        /// Hosted Server. Content is stored on a server (hosted cache) at the branch.
        /// </summary>
        Hosted,

        /// <summary>
        /// Local cache. Content is stored locally on the machine.
        /// </summary>
        Local
    }
}
