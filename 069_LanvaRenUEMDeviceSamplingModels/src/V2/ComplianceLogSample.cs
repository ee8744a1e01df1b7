using System;
using System.Text;
using System.Text.Json.Serialization;
using LanvaRen.UEM.Extensions.Json;
using FluentValidation;

namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
   /// <summary>
   /// Provides compromised status of the device
   /// </summary>
   public class ComplianceLogSample : InterrogatorTypedSample
   {
      /// <summary>
      /// The sample type reported is CompromisedStatus, not a compliance-log type, and it is the
      /// first thing in the hash text.
      /// </summary>
      public override SampleTypes SampleType => SampleTypes.CompromisedStatus;

      /// <summary>
      /// Type of <see cref="ComplianceLog"/>
      /// </summary>
      public ComplianceLogType Type { get; set; }

      /// <summary>
      /// Indicates whether the device is compliant or not
      /// </summary>
      [JsonConverter(typeof(BooleanConverter<bool>))]
      public bool IsCompliant { get; set; }

      /// <summary>
      /// Major SDK version installed in the device, which is reporting the compromised status
      /// </summary>
      [JsonConverter(typeof(NumberConverter<ushort>))]
      public ushort SDKVersionMajor { get; set; }
      /// <summary>
      /// Minor SDK version installed in the device, which is reporting the compromised status
      /// </summary>
      [JsonConverter(typeof(NumberConverter<ushort>))]
      public ushort SDKVersionMinor { get; set; }
      /// <summary>
      /// Build SDK version installed in the device, which is reporting the compromised status
      /// </summary>
      [JsonConverter(typeof(NumberConverter<ushort>))]
      public ushort SDKVersionBuild { get; set; }
      /// <summary>
      /// Included in the hash, so the same status reported for a different package counts as a
      /// change.
      /// </summary>
      public string ApplicationPackageId { get; set; }

      /// <summary>
      /// Fields are appended with no separators, so version 1.23 and 12.3 give the same text when
      /// the build numbers match.
      /// </summary>
      public override string GetSampleValueToComputeHash(StringBuilder stringBuilder)
      {
         stringBuilder.Append(SampleType);
         stringBuilder.Append(Type);
         // Appends as "True" or "False".
         stringBuilder.Append(IsCompliant);
         stringBuilder.Append(SDKVersionMajor);
         stringBuilder.Append(SDKVersionMinor);
         stringBuilder.Append(SDKVersionBuild);
         stringBuilder.Append(ApplicationPackageId);
         return stringBuilder.ToString();
      }

      /// <summary>
      /// A single shared instance is exposed through Instance, and the private constructor stops
      /// further instances from being created.
      /// </summary>
      internal sealed class Validator : AbstractValidator<ComplianceLogSample>
      {
         internal static Validator Instance { get; } = new Validator();

         private Validator()
         {
            // IsInEnum rejects numeric values that match no defined ComplianceLogType member. The
            // default value passes only if zero is defined in that enum.
            RuleFor(s => s.Type).IsInEnum().WithName("Type");
         }
      }
   }
}
