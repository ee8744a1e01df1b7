namespace LanvaRen.UEM.SyncML.Generator.Profiles.Constant.WindowsCommandPrefix
{

	/// <summary>
	/// declaration of mandatory Windows SyncML payload command prefix
	/// which is mandatory for executing SyncML commands on Windows platform.
	/// </summary>
	public static class KioskPayload
	{
		/// <summary>
		/// Location URI of assigned access configuration profile Node
		/// </summary>
		public const string LocUriToAssignedAccessConfigurationNode = @"./Device/Vendor/MSFT/AssignedAccess/Configuration";
	}
}
