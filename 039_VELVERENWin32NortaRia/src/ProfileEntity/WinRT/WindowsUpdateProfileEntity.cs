/*
 * Holds Windows Update settings as strings: update source, WSUS server URL and group, and the
 * important, recommended and Microsoft update options.
 */
using VELVEREN.Win32.Agent.Entity.Profiles;

namespace VELVEREN.Win32.NortaRia.ProfileEntity.WinRT
{
	public class WindowsUpdateProfileEntity : BaseProfileEntity
	{
		public string WindowsUpdateSource { get; set; }

		public string WSUSServerUrl { get; set; }

		public string WSUSGroup { get; set; }

		public string ImportantUpdates { get; set; }

		public string RecommendedUpdates { get; set; }

		public string MicrosoftUpdates { get; set; }
	}
}
