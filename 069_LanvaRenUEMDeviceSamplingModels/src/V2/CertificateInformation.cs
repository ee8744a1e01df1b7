using System;
using System.Text.Json.Serialization;
using LanvaRen.UEM.Extensions.Json;

namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
   /// <summary>
   /// Holds the information about a certificate
   /// </summary>
   [Serializable]
   public class CertificateInformation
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
      public DateTime UpdatedAt { get; set; }
      /// <summary>
      /// Date when certificate information was added
      /// </summary>
      public DateTime CreatedAt { get; set; }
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
      public DateTime ValidFrom { get; set; }
      /// <summary>
      /// Date indicating the validity end of the certificate
      /// </summary>
      public DateTime ValidUntil { get; set; }
      /// <summary>
      /// Status of the certificate
      /// </summary>
      public Status Status { get; set; }
      /// <summary>
      /// Type of management
      /// </summary>
      public ManagementType ManagementType { get; set; } = ManagementType.Imperative;
      /// <summary>
      /// Asset Uuid
      /// </summary>
      public Guid? AssetUuid { get; set; }
      /// <summary>
      /// Device reported certificate id
      /// </summary>
      public string DeviceReportedCertificateIdentifier { get; set; }
   }
}
