/*
 * Sample that carries one bypass code. Its hash input is the sample type name followed by the
 * code, appended after whatever the caller's builder already holds.
 */
using System;
using System.Text;

namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
    [Serializable]
    public class ActivationLockBypassCodeSample : InterrogatorTypedSample
    {
        public string ActivationLockBypassCode { get; set; }

        public override SampleTypes SampleType => SampleTypes.ActivationLockBypassCodeSamples;

        public override string GetSampleValueToComputeHash(StringBuilder stringBuilder)
        {
            stringBuilder.Append(SampleType);
            stringBuilder.Append(ActivationLockBypassCode);

            return stringBuilder.ToString();
        }
    }
}
