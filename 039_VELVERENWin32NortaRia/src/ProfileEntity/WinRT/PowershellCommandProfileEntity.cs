/*
 * Holds one PowerShell command string for a profile.
 */
using VELVEREN.Win32.Agent.Entity.Profiles;

namespace VELVEREN.Win32.NortaRia.ProfileEntity.WinRT
{
	public class PowershellCommandProfileEntity : BaseProfileEntity
	{
		public string PowershellCommand { get; set; }
	}
}
