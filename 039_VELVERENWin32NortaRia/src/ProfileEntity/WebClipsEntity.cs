/*
 * Holds one web shortcut's settings: its name, target URL, optional Base64 icon, and whether it
 * goes on the desktop or the Programs menu.
 */
using VELVEREN.Win32.Agent.Entity.Profiles;

namespace VELVEREN.Win32.NortaRia.ProfileEntity
{
    /// <summary>
    /// Webclips Profile Entity
    /// </summary>
    public class WebClipsEntity : BaseProfileEntity
    {
        public string Name { get; set; }

        public string ShortUrl { get; set; }
        
        public string Icon { get; set; }

        public bool ShowInDesktop { get; set; }
    }
}
