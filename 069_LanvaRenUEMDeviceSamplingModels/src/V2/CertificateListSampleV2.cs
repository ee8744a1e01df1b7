using System;
using System.Text;
using System.Text.Json.Serialization;
using LanvaRen.UEM.Extensions.Json;
using FluentValidation;

namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
   /// <summary>
   /// Provides list of Certificates to top tier.
   /// </summary>
   [Serializable]
   public class CertificateListSampleV2 : InterrogatorTypedSample
   {
      /// <summary>
      /// Uuid of the certificate
      /// </summary>
      public Guid CertificateUuid { get; set; }
      /// <summary>
      /// Common name
      /// </summary>
      public string CommonName { get; set; }
      /// <summary>
      /// Subject name
      /// </summary>
      public string SubjectName { get; set; }
      /// <summary>
      /// Thumbprint
      /// </summary>
      public string Thumbprint { get; set; }
      /// <summary>
      /// Indicates whether the certificate is an identity
      /// </summary>
      [JsonConverter(typeof(BooleanConverter<bool>))]
      public bool IsIdentity { get; set; }
      /// <summary>
      /// Profile uuid
      /// </summary>
      public Guid? ProfileUuid { get; set; }
      /// <summary>
      /// Date when certificate information was updated
      /// </summary>
      public DateTimeOffset UpdatedAt { get; set; }
      /// <summary>
      /// Date when certificate information was added
      /// </summary>
      public DateTimeOffset CreatedAt { get; set; }
      /// <summary>
      /// Authority uuid
      /// </summary>
      public Guid? AuthorityUuid { get; set; }
      /// <summary>
      /// Issuer's name
      /// </summary>
      public string IssuerName { get; set; }
      /// <summary>
      /// Date indicating the validity start of the certificate
      /// </summary>
      public DateTimeOffset ValidFrom { get; set; }
      /// <summary>
      /// Date indicating the validity end of the certificate
      /// </summary>
      public DateTimeOffset ValidUntil { get; set; }
      /// <summary>
      /// Status of the certificate
      /// </summary>
      public Status Status { get; set; }
      /// <summary>
      /// Type of management
      /// </summary>
      public ManagementType ManagementType { get; set; } = ManagementType.Imperative;
      public string ApplicationPackageId { get; set; }
      public Guid? UserUuid { get; set; }
      public CertificateContext CertificateContext { get; set; }
      public Guid? AssetUuid { get; set; }
      public string DeviceReportedCertificateIdentifier { get; set; }
      public override SampleTypes SampleType => SampleTypes.CertificateListSamples;

      /// <summary>
      /// Appends the fields in a fixed order with no separators, so adjacent strings can run
      /// together: CommonName "ab" with SubjectName "c" gives the same text as "a" with "bc".
      /// Changing the order changes the value for every existing sample.
      /// </summary>
      public override string GetSampleValueToComputeHash(StringBuilder stringBuilder)
      {
         stringBuilder.Append(SampleType);
         stringBuilder.Append(CertificateUuid);
         stringBuilder.Append(CommonName);
         stringBuilder.Append(SubjectName);
         stringBuilder.Append(Thumbprint);
         stringBuilder.Append(IsIdentity);
         stringBuilder.Append(ProfileUuid);
         // DateTimeOffset values append with their offset, using the current culture's format, so
         // one instant reported with different offsets gives different text.
         stringBuilder.Append(UpdatedAt);
         stringBuilder.Append(CreatedAt);
         stringBuilder.Append(IssuerName);
         stringBuilder.Append(ValidFrom);
         stringBuilder.Append(ValidUntil);
         // A null Guid? appends nothing.
         stringBuilder.Append(AuthorityUuid);
         stringBuilder.Append(Status);
         stringBuilder.Append(ApplicationPackageId); // Append the Application Package Id value
         stringBuilder.Append(UserUuid); // Append the User uuid value
         // CertificateContext appends whatever its ToString returns; if that is only the type
         // name, changes inside it do not affect the value.
         stringBuilder.Append(CertificateContext);
         // ManagementType defaults to Imperative, so a sample without that field still contributes
         // "Imperative".
         stringBuilder.Append(ManagementType);
         stringBuilder.Append(AssetUuid);
         stringBuilder.Append(DeviceReportedCertificateIdentifier);
         return stringBuilder.ToString();
      }

      /// <summary>
      /// A single shared instance is exposed through Instance, and the private constructor stops
      /// further instances from being created, so the rules are built once.
      /// </summary>
      internal sealed class Validator : AbstractValidator<CertificateListSampleV2>
      {
         internal static Validator Instance { get; } = new Validator();

         private Validator()
         {
            // NotEmpty on a Guid rejects Guid.Empty, so a sample with no uuid set fails
            // validation.
            RuleFor(s => s.CertificateUuid).NotEmpty().WithName("CertificateUuid");
            // NotEmpty on a string rejects null, an empty string and whitespace only. CommonName
            // and IssuerName are not checked.
            RuleFor(s => s.SubjectName).NotEmpty().WithName("SubjectName");
            RuleFor(s => s.Thumbprint).NotEmpty().WithName("Thumbprint");
         }
      }
   }
}
