using System.Collections.Generic;

namespace VELVEREN.Win32.BaselineGPO.Utilities.Uem.Model
{
    /// <summary>
    /// One policy setting: the registry actions of its policy element and of each of its elements.
    /// </summary>
    public class Setting
    {
        public PolicyElement PolicyElement { get; set; }

        public List<Element> Elements { get; set; } = new List<Element>();
    }
}
