/*
 * Carries the status and HResult text of a failed install, both as strings.
 */
using System;

namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
    [Serializable]
    public class InstallFailureDetails
    {
        public string Status { get; set; }

        public string HResult { get; set; }
    }
}
