/*
 * Holds the expected and the actual values for one key, each as a list of strings.
 */
using System.Collections.Generic;

namespace VELVEREN.Win32.BaselineGPO.Model
{
    public class IniValue
    {
        public List<string> ExpectedValue { get; set; }
        public List<string> ActualValue { get; set; }
    }
}
