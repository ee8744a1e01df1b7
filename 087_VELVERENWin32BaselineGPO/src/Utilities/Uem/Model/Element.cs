using System.Collections.Generic;

namespace VELVEREN.Win32.BaselineGPO.Utilities.Uem.Model
{
    public class Element
    {
        public List<Action> Actions { get; set; } = new List<Action>();
    }
}
