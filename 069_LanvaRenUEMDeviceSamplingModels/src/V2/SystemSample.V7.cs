/*
 * Extends the V4 system sample with a display model string appended after the V2 fields. This
 * gives the same hash input layout as V5 and V8.
 */
using LanvaRen.UEM.Extensions.Json;
using System;
using System.Text;
using System.Text.Json.Serialization;

namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
    [Serializable]
    public class SystemSampleV7 : SystemSampleV4
    {
        public string DisplayModel { get; set; }

        #region -- hash generation ---
        public override string GetSampleValueToComputeHash(StringBuilder stringBuilder)
        {
            base.GetSampleValueToComputeHash(stringBuilder);

            stringBuilder.Append(DisplayModel);
            return stringBuilder.ToString();
        }
        #endregion

    }
}
