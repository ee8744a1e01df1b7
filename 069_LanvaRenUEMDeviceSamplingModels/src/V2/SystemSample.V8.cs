/*
 * Extends the V4 system sample with a display model string. It is the base of V9, so V9 and V10
 * inherit its hash layout as their prefix.
 */
using LanvaRen.UEM.Extensions.Json;
using System;
using System.Text;
using System.Text.Json.Serialization;

namespace LanvaRen.UEM.DeviceSampling.Models.V2 {
    [Serializable]
    public class SystemSampleV8 : SystemSampleV4
    {
        #region -- property declarations --

        public string DisplayModel { get; set; }

        #endregion

        #region -- hash generation ---
        public override string GetSampleValueToComputeHash(StringBuilder stringBuilder)
        {
            base.GetSampleValueToComputeHash(stringBuilder);

            // Appended last, after the V2 fields written by the base call.
            stringBuilder.Append(DisplayModel);
            return stringBuilder.ToString();
        }
        #endregion

    }
}
