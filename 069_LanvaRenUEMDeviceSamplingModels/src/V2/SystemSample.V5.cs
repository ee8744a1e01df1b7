/*
 * Extends the V4 system sample with a display model string, which is appended to the hash input
 * after all the V2 fields.
 */
using System;
using System.Text;
using System.Text.Json.Serialization;
using LanvaRen.UEM.Extensions.Json;
 
namespace LanvaRen.UEM.DeviceSampling.Models.V2 {
    [Serializable]
    public class SystemSampleV5 : SystemSampleV4
    {
        #region -- property declarations --

        public string DisplayModel { get; set; }

        #endregion

        #region -- hash generation ---
        public override string GetSampleValueToComputeHash(StringBuilder stringBuilder)
        {
            // The base call must run first so that DisplayModel lands at the very end of the
            // string.
            base.GetSampleValueToComputeHash(stringBuilder);

            stringBuilder.Append(DisplayModel);
            return stringBuilder.ToString();
        }
        #endregion

    }
}
