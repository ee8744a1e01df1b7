/*
 * Holds branch cache settings: a mode, a disk-space percentage, a cache age in days and hosted
 * cache servers.
 */
using VELVEREN.Win32.Agent.Entity.Profiles;

namespace VELVEREN.Win32.NortaRia.ProfileEntity.WinRT
{
	public class P2PBranchCacheProfileEntity : BaseProfileEntity
	{
		public BranchCacheMode Mode { get; set; }

		public int CacheDiskSpacePercent { get; set; }

		public int CacheAgeDays { get; set; }

		public string[] HostedCacheServersList { get; set; }
	}
}
