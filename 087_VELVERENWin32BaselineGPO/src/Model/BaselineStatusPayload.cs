/*
 * Serializable wrapper that holds a list of Baseline status records.
 */
using System.Collections.Generic;

namespace VELVEREN.Win32.BaselineGPO.Model
{
    [System.Serializable]
    public class BaselineStatusPayload
    {
        public List<Baseline> Baselines { get; set; }
    }
}
