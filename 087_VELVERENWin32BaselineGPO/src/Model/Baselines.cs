/*
 * Wrapper that holds a list of PayloadResult baseline entries.
 */
using System.Collections.Generic;

namespace VELVEREN.Win32.BaselineGPO.Model
{
    public class Baselines
    {
        public List<PayloadResult> BaselineEntities { get; set; }
    }
}
