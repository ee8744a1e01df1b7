/*
 * Serializable record of one baseline's reported state on a device: its identity, version, name,
 * status and error details.
 */
using System;

namespace VELVEREN.Win32.BaselineGPO.Model
{
    [Serializable]
    public class Baseline
    {
        public Guid BaselineUuid { get; set; }

        public string ErrorMessage { get; set; }

        public int ErrorCode { get; set; }
        public int Status { get; set; }

        public int BaselineVersion { get; set; }

        public string BaselineName { get; set; }

        public string DeviceUUID { get; set; }
    }
}
