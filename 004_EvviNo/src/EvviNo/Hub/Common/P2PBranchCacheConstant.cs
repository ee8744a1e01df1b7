/*
 * Holds setting names, PowerShell BranchCache command strings and the numeric limits for peer
 * cache settings. The commands are composite formats or fixed text, and the limits bound the cache
 * age and disk percentage settings.
 */
namespace EvviNo.Hub.Common
{
    /// <summary>
    /// P2P Branch Cache Constants.
    /// </summary>
    public class P2PBranchCacheConstant
    {
        #region Commands - Peer Distribution Sample

        public const string Mode = "Mode";

        public const string CacheAgeDays = "CacheAgeDays";

        public const string CacheDiskSpacePercent = "CacheDiskSpacePercent";

        public const string HostedCacheServersList = "HostedCacheServersList";

        #endregion

        #region Peer branch cache commands

        public const string BranchCacheDisabledMode = "Disable-BC -Force";

        public const string BranchCacheDistributedCacheMode = "Enable-BCDistributed -Force";

        /// <summary>
        /// {0} takes the server names unquoted. For example,
        /// string.Format(BranchCacheHostedCacheMode, "S1") gives "Enable-BCHostedClient
        /// -ServerNames S1 -UseVersion Windows8 -Force".
        /// </summary>
        public const string BranchCacheHostedCacheMode = "Enable-BCHostedClient -ServerNames {0} -UseVersion Windows8 -Force";

        public const string BranchCacheLocalCacheMode = "Enable-BCLocal -Force";

        /// <summary>
        /// With 20, this gives "Get-BCDataCache | Set-BCCache -Percentage 20 -Force".
        /// </summary>
        public const string BranchCacheCacheSizePercent = "Get-BCDataCache | Set-BCCache -Percentage {0} -Force";

        public const string BranchCacheCacheAgeDays = "Set-BCDataCacheEntryMaxAge -TimeDays {0}";

        public const string BranchCacheReset = "Reset-BC -Force";

        #endregion

        #region PeerCache Confifuration parameters

        public const int CacheDiskSpacePercentMinimum = 1;

        public const int CacheDiskSpacePercentMaximum = 100;

        public const int CacheAgeDaysMinimum = 1;

        public const int CacheAgeDaysMaximum = 9999;

        /// <summary>
        /// -1 lies below both minimums, so it cannot be taken for a valid setting.
        /// </summary>
        public const int UndefinedCacheSetting = -1;

        #endregion
    }
}
