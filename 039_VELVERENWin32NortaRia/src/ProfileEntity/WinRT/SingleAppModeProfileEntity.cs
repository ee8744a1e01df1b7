/*
 * Holds the application name for a single-app-mode profile.
 */
using VELVEREN.Win32.Agent.Entity.Profiles;

namespace VELVEREN.Win32.NortaRia.ProfileEntity.WinRT
{
	public class SingleAppModeProfileEntity : BaseProfileEntity
	{
		public string ApplicationName { get; set; }
	}
}
