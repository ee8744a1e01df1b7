namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Enums
{
	/// <summary>
	/// Describes the various types of launches EvviNo.
	/// </summary>
	public enum LaunchType
	{
        /// <summary>
        /// Nothing was passed in.
        /// </summary>
        None,

        /// <summary>
        /// -Upgrade: Upgrading EvviNo
        /// </summary>
        UpgradeLaunch,

		/// <summary>
		/// -LAUNCHTYPE silent: Simply launch evvino.
		/// </summary>
		Silently,

		/// <summary>
		/// -LAUNCHTYPE: -SMAXIMISED  Means the ShellUI has been launched in a Maximised Mode.       
		/// </summary>
		Maximized,
	}
}
