/*
 * Maps a SampleType to its SampleBucket by reading the SampleCategoryAttribute on the enum member
 * through reflection; members without the attribute fall back to Instant. A value with no named
 * member makes Enum.GetName return null, which GetMember rejects.
 */
namespace VELVEREN.Win32.AgentHandler.Interrogator.Sender
{
    using VELVEREN.Win32.Agent.Entity;
    using System;
    using System.Linq;

    public static class SampleExtensions
    {
        public static SampleBucket GetSampleLevel(this SampleType sampleType)
        {
            var enumType = sampleType.GetType();
            var memberInfo = enumType.GetMember(Enum.GetName(enumType, sampleType));
            var attrs = memberInfo[0].GetCustomAttributes(typeof(SampleCategoryAttribute), false);
            var sampleCategoryInfo = attrs.FirstOrDefault();
            return sampleCategoryInfo is SampleCategoryAttribute v
                ? v.SampleBucket
                : SampleBucket.Instant;
        }
    }
}
