/*
 * Holds nine optional device counters and turns them into a string for hashing.
 * GetSampleValueToComputeHash appends the sample type name and then each counter in the listed
 * order to the caller's builder, and returns everything the builder holds. A null counter adds
 * nothing while zero adds "0", so a null counter and a zero counter give different strings.
 */
using System;
using System.Text;
using System.Text.Json.Serialization;
using LanvaRen.UEM.Extensions.Json;

namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
   [Serializable]
   public class CollectedMetricsSample : InterrogatorTypedSample
   {
      [JsonConverter(typeof(NumberConverter<uint?>))]
      public uint? ACChargeTime { get; set; }
      [JsonConverter(typeof(NumberConverter<uint?>))]
      public uint? ACCycles { get; set; }
      [JsonConverter(typeof(NumberConverter<uint?>))]
      public uint? BacklightOnTime { get; set; }
      [JsonConverter(typeof(NumberConverter<uint?>))]
      public uint? BootCount { get; set; }
      [JsonConverter(typeof(NumberConverter<uint?>))]
      public uint? CPUTime { get; set; }
      [JsonConverter(typeof(NumberConverter<uint?>))]
      public uint? KeyLightOnTime { get; set; }
      [JsonConverter(typeof(NumberConverter<uint?>))]
      public uint? OnTime { get; set; }
      [JsonConverter(typeof(NumberConverter<uint?>))]
      public uint? ScanBeamOnTime { get; set; }
      [JsonConverter(typeof(NumberConverter<uint?>))]
      public uint? ScanCompletions { get; set; }
      public override SampleTypes SampleType => SampleTypes.CollectedMetrics;

      public override string GetSampleValueToComputeHash(StringBuilder stringBuilder)
      {
         stringBuilder.Append(SampleType);

         // Counters run together with no separator: on an empty builder, ACChargeTime 12,
         // BootCount 5 and the rest null give "CollectedMetrics125".
         stringBuilder.Append(ACChargeTime);
         stringBuilder.Append(ACCycles);
         stringBuilder.Append(BacklightOnTime);
         stringBuilder.Append(BootCount);
         stringBuilder.Append(CPUTime);
         stringBuilder.Append(KeyLightOnTime);
         stringBuilder.Append(OnTime);
         stringBuilder.Append(ScanBeamOnTime);
         stringBuilder.Append(ScanCompletions);

         return stringBuilder.ToString();
      }
   }
}
