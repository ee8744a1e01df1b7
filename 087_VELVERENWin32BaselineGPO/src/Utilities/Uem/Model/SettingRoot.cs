using System.Collections.Generic;

namespace VELVEREN.Win32.BaselineGPO.Utilities.Uem.Model
{
    /// <summary>
    /// The decompressed content of a setting file: &lt;setting&gt;&lt;Settings&gt;...&lt;/Settings&gt;&lt;/setting&gt;.
    /// </summary>
    public class SettingRoot
    {
        public List<Setting> Settings { get; set; } = new List<Setting>();
    }
}
