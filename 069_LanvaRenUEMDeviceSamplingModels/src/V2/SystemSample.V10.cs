/*
 * Extends the V9 system sample with a software identifier and an Eid. Both are appended after
 * everything the V8 and V9 chain writes into the hash input.
 */
using System;
using System.Text;

namespace LanvaRen.UEM.DeviceSampling.Models.V2 {
    [Serializable]
    public class SystemSampleV10 : SystemSampleV9
    {
        #region -- property declarations --
        public string SoftwareIdentifier { get; set; }

        public string Eid { get; set; }

        #endregion

        #region -- hash generation ---
        public override string GetSampleValueToComputeHash(StringBuilder stringBuilder)
        {
            base.GetSampleValueToComputeHash(stringBuilder);

            // Null values add nothing, so these two fields change the string only when they are
            // set.
            stringBuilder.Append(SoftwareIdentifier);
            stringBuilder.Append(Eid);
            return stringBuilder.ToString();
        }
        #endregion
    }
}
