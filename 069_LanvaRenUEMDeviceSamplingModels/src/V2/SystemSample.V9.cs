/*
 * Extends V8 with the last reboot time. It is appended after DisplayModel, so the hash input grows
 * only at its end.
 */
using System;
using System.Text;

namespace LanvaRen.UEM.DeviceSampling.Models.V2 {
    [Serializable]
    public class SystemSampleV9: SystemSampleV8
    {
        #region -- property declarations --
        public DateTime? LastRebootTime { get; set; }
        #endregion

        #region -- hash generation ---
        public override string GetSampleValueToComputeHash(StringBuilder stringBuilder)
        {
            base.GetSampleValueToComputeHash(stringBuilder);

            // Formatted with the current culture; a null value adds nothing.
            stringBuilder.Append(LastRebootTime);
            return stringBuilder.ToString();
        }
        #endregion
    }
}
